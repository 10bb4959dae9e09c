/*
 * Maps MontJournBase64Items rows, each attached to one MontJourn and listed on it as the
 * Base64Items collection.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournBase64ItemsEntityTypeConfiguration : IEntityTypeConfiguration<MontJournBase64Items>
    {
        public void Configure(EntityTypeBuilder<MontJournBase64Items> builder)
        {
            builder.HasKey(e => e.Id);

            // The column is FkMontJournId while the property is MontJournId, so the name must be
            // given or EF maps a column that does not match.
            builder.Property(e => e.MontJournId)
                   .HasColumnName("FkMontJournId");

            builder.HasOne(d => d.MontJourn)
                    .WithMany(p => p.Base64Items)
                    .HasForeignKey(d => d.MontJournId);
        }
    }
}
