/*
 * Maps bookings of the incoming-invoice ledger, with BuchungId as key in PkBuchung and five
 * reference properties bound to Fk-prefixed columns. No relations are declared here; the
 * RebEinRechnung configuration links bookings to invoices.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.Buchung
/// </summary>
internal class RebBuchungEntityTypeConfiguration : IEntityTypeConfiguration<RebBuchung>
{
    public void Configure(EntityTypeBuilder<RebBuchung> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.BuchungId);
        builder.Property(e => e.BuchungId).HasColumnName("PkBuchung");

        // EingangsRechnungsId is the foreign key of the Buchungen relation in RebEinRechnung, so
        // FkER holds the invoice's pkER value.
        builder.Property(e => e.EingangsRechnungsId).HasColumnName("FkER");
        builder.Property(e => e.Konto).HasColumnName("FkKonto");
        builder.Property(e => e.Bestellnummer).HasColumnName("FkBestellNr");
        builder.Property(e => e.Projektnummer).HasColumnName("FkProjNr");
        builder.Property(e => e.StundenErfassungId).HasColumnName("FkStdErf");
    }
}
