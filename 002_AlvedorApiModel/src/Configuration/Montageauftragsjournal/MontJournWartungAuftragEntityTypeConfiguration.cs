/*
 * Links MontJournWartungAuftrag entries to their WartungAuftrag through the inherited VorgangsNr
 * column.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournWartungAuftragEntityTypeConfiguration : IEntityTypeConfiguration<MontJournWartungAuftrag>
    {
        public void Configure(EntityTypeBuilder<MontJournWartungAuftrag> builder)
        {
            // VorgangsNr acts as the foreign key here only for rows whose discriminator is
            // Vorgangsart.WartungAuftrag.
            builder.HasOne(d => d.WartungAuftrag)
                   .WithMany()
                   .HasForeignKey(d => d.VorgangsNr);
        }
    }
}
