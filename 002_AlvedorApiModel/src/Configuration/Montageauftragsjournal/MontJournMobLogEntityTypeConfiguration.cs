/*
 * Maps MontJournMobLog rows, each belonging to one MontJourn and collected on it as MobLogs.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournMobLogEntityTypeConfiguration : IEntityTypeConfiguration<MontJournMobLog>
    {
        public void Configure(EntityTypeBuilder<MontJournMobLog> builder)
        {
            builder.HasKey(e => e.Id);

            // The property is renamed to the FkMontJournId column so that the relation below
            // matches the existing schema.
            builder.Property(e => e.MontJournId)
                   .HasColumnName("FkMontJournId");

            builder.HasOne(d => d.MontJourn)
                    .WithMany(p => p.MobLogs)
                    .HasForeignKey(d => d.MontJournId);
        }
    }
}
