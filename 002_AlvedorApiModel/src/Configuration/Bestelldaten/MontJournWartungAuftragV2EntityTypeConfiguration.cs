/*
 * Configures the maintenance-order variant of Bestellung, whose WartungAuftragV2 navigation
 * resolves through VorgangsNr. The project and Regie variants use that same property for their own
 * targets.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.Bestellung Wartungsauftrag
/// </summary>
internal class MontJournWartungAuftragV2EntityTypeConfiguration : IEntityTypeConfiguration<BestellungWartungAuftragV2>
{
    public void Configure(EntityTypeBuilder<BestellungWartungAuftragV2> builder)
    {
        builder.HasOne(d => d.WartungAuftragV2).WithMany().HasForeignKey(d => d.VorgangsNr);
    }
}
