/*
 * Adds one relation to the project variant of Bestellung, linking it to its Projekt through
 * VorgangsNr. Its key, discriminator and shared columns come from the base Bestellung
 * configuration.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.Bestellung Projekt
/// </summary>
internal class BestellungProjektEntityTypeConfiguration : IEntityTypeConfiguration<BestellungProjekt>
{
    public void Configure(EntityTypeBuilder<BestellungProjekt> builder)
    {
        builder.HasOne(d => d.Projekt).WithMany().HasForeignKey(d => d.VorgangsNr);
    }
}
