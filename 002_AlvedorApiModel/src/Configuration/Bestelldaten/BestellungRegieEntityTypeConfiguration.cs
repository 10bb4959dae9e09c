/*
 * Adds one relation to the Regie variant of Bestellung, linking it to its Regie through
 * VorgangsNr. The key and discriminator are inherited from the base Bestellung mapping.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.Bestellung Regie
/// </summary>
internal class BestellungRegieEntityTypeConfiguration : IEntityTypeConfiguration<BestellungRegie>
{
    public void Configure(EntityTypeBuilder<BestellungRegie> builder)
    {
        builder.HasOne(d => d.Regie).WithMany().HasForeignKey(d => d.VorgangsNr);
    }
}
