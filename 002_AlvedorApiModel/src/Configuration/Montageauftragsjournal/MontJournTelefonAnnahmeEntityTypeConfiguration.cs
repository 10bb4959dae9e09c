/*
 * Maps MontJournTelefonAnnahme with key Id and links each entry to one MontJourn, which lists its
 * entries in TelefonAnnahmen.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournTelefonAnnahmeEntityTypeConfiguration : IEntityTypeConfiguration<MontJournTelefonAnnahme>
    {
        public void Configure(EntityTypeBuilder<MontJournTelefonAnnahme> builder)
        {
            builder.HasKey(e => e.Id);

            // MontJournId is stored as FkMontJournId and is also the foreign key used below, so
            // both settings refer to the same column.
            builder.Property(e => e.MontJournId)
                .HasColumnName("FkMontJournId");

			builder.HasOne(d => d.MontJourn)
				.WithMany(p => p.TelefonAnnahmen)
				.HasForeignKey(d => d.MontJournId);

		}
    }
}
