/*
 * Maps MontJournAufmass rows to one owning MontJourn and exposes them on the parent as the
 * Aufmasse collection.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournAufmassEntityTypeConfiguration : IEntityTypeConfiguration<MontJournAufmass>
    {
        public void Configure(EntityTypeBuilder<MontJournAufmass> builder)
        {
            builder.HasKey(e => e.Id);

            // EF would otherwise expect a column named after the property, MontJournId, instead of
            // FkMontJournId.
            builder.Property(e => e.MontJournId)
                   .HasColumnName("FkMontJournId");

            builder.HasOne(d => d.MontJourn)
                    .WithMany(p => p.Aufmasse)
                    .HasForeignKey(d => d.MontJournId);
        }
    }
}
