using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.BestellPos  
/// </summary>
internal class BestellPosEntityTypeConfiguration : IEntityTypeConfiguration<BestellPos>
{
    /// <summary>
    /// Lieferungen have no navigation back to the position. Each Lieferung is linked only through
    /// its own BestKey column.
    /// </summary>
    public void Configure(EntityTypeBuilder<BestellPos> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.BestKey);

        // --> FK Bestellung
        builder.HasOne(b => b.Bestellung).WithMany().HasForeignKey(b => b.BestellNr);

        // --> eine Bestellung Position kann mehrere Lieferungen haben
        builder.HasMany(b => b.Lieferungen).WithOne().HasForeignKey(k => k.BestKey);
    }
}
