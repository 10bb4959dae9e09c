/*
 * Maps payments with ZahlungId as key in PkZahlung and binds the invoice, payment-type and two
 * bank references to their Fk-prefixed columns.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.Zahlung
/// </summary>
internal class RebZahlungEntityTypeConfiguration : IEntityTypeConfiguration<RebZahlung>
{
    public void Configure(EntityTypeBuilder<RebZahlung> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.ZahlungId);
        builder.Property(e => e.ZahlungId).HasColumnName("PkZahlung");

        // FkER is the foreign key of the Zahlungen relation declared in RebEinRechnung, so it
        // holds the owning invoice's pkER value.
        builder.Property(e => e.EingangsRechnungId).HasColumnName("FkER");
        builder.Property(e => e.Zahlungart).HasColumnName("FkZahlungart");
        builder.Property(e => e.BankVonId).HasColumnName("FkBankVon");
        builder.Property(e => e.BankAufId).HasColumnName("FkBankAuf");
    }
}
