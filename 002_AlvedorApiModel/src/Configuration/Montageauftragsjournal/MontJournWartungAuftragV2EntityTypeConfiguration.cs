/*
 * Links MontJournWartungAuftragV2 entries to their WartungAuftragV2 through the inherited
 * VorgangsNr column.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournWartungAuftragV2EntityTypeConfiguration : IEntityTypeConfiguration<MontJournWartungAuftragV2>
    {
        public void Configure(EntityTypeBuilder<MontJournWartungAuftragV2> builder)
        {
            // VorgangsNr acts as the foreign key here only for rows whose discriminator is
            // Vorgangsart.WartungAuftragV2.
            builder.HasOne(d => d.WartungAuftragV2)
                   .WithMany()
                   .HasForeignKey(d => d.VorgangsNr);
        }
    }
}
