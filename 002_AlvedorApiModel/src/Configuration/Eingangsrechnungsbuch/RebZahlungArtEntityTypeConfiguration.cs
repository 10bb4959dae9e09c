/*
 * Maps the payment-type lookup, whose key Zahlungart is stored in PkZahlungart.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.ZahlungArt
/// </summary>
internal class RebZahlungArtEntityTypeConfiguration : IEntityTypeConfiguration<RebZahlungArt>
{
    public void Configure(EntityTypeBuilder<RebZahlungArt> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.Zahlungart);
        // RebZahlung.Zahlungart is stored in FkZahlungart, but no relation between the two tables
        // is declared.
        builder.Property(e => e.Zahlungart).HasColumnName("PkZahlungart");
    }
}
