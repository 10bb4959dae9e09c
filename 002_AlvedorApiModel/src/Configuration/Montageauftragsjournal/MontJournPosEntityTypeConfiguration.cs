/*
 * Maps MontJournPos rows as a table-per-hierarchy set keyed by PosKey. The converted PosSaKZ
 * column picks the subclass for each position.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPos>
    {
        public void Configure(EntityTypeBuilder<MontJournPos> builder)
        {
            builder.HasKey(e => e.PosKey);

            builder.Property(e => e.MontJournId)
                   .HasColumnName("FkMontJournId");

            // Positionsart is read from and written to the PosSaKZ column through
            // PositionsartValueConverter, so code works with Positionsart values.
            builder.Property(e => e.Positionsart)
                   .HasColumnName("PosSaKZ")
                   .HasConversion(new PositionsartValueConverter());

            // The PosSaKZ property is left unmapped because its column is already taken by
            // Positionsart.
            builder.Ignore(e => e.PosSaKZ);

            builder.HasOne(d => d.MontJourn)
                   .WithMany(p => p.Positionen)
                   .HasForeignKey(d => d.MontJournId);

            // Discriminator values are compared after conversion. The cast value
            // (Positionsart)(-1) is registered for the base MontJournPos, so rows carrying it load
            // as the base type.
            builder.HasDiscriminator(a => a.Positionsart)
                   .HasValue<MontJournPosTitel>(Positionsart.Titel)
                   .HasValue<MontJournPosPosition>(Positionsart.Position)
                   .HasValue<MontJournPosTextposition>(Positionsart.TextPosition)
                   .HasValue<MontJournPosZuschlag>(Positionsart.Zuschlag)
                   .HasValue<MontJournPos>((Positionsart)(-1));
        }
    }
}
