/*
 * Maps incoming invoices: the key EingangsrechnungId is stored in pkER, reference properties are
 * bound to Fk-prefixed columns, and relations lead to workflow activities, address, department,
 * bookings and payments.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.EinRechnung
/// </summary>
internal class RebEinRechnungEntityTypeConfiguration : IEntityTypeConfiguration<RebEinRechnung>
{
    public void Configure(EntityTypeBuilder<RebEinRechnung> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.EingangsrechnungId);
        builder.Property(e => e.EingangsrechnungId).HasColumnName("pkER");

        // ErNummer is stored in a column named Id, while the primary key lives in pkER. Because
        // the Aktivitaeten relation below joins on ErNummer, EF Core treats it as an alternate
        // key, which must be unique and non-null.
        builder.Property(e => e.ErNummer).HasColumnName("Id");
        builder.Property(e => e.EingangsrechnungsStatus).HasColumnName("FkEinReStatus");
        builder.Property(e => e.Kreditor).HasColumnName("FkKreditor");
        builder.Property(e => e.Konto).HasColumnName("FkKonto");
        builder.Property(e => e.UserId).HasColumnName("FkUserId");
        builder.Property(e => e.MwstId).HasColumnName("FkMwst");
        builder.Property(e => e.DbErloesgruppe).HasColumnName("FkDBErloesgruppe");
        // AdrNrGes and DbErloesgruppe serve as the foreign keys of the Adresse and Abteilung
        // relations below. Buchungen and Zahlungen join on the primary key instead: a booking with
        // EingangsRechnungsId 42 belongs to the invoice whose pkER is 42.
        builder.Property(e => e.AdrNrGes).HasColumnName("fkAdresse");

        // --> One Eingangsrechnung has many Wflow Aktivitaeten
        builder.HasMany(e => e.Aktivitaeten)
            .WithOne(a => a.Eingangsrechnung)
            .HasPrincipalKey(p => p.ErNummer)
            .HasForeignKey(p => p.VorgangsNr);

        // eine Eingangsrechnung hat 0..1 Adresse
        builder.HasOne(e => e.Adresse)
            .WithMany()
            .HasForeignKey(p => p.AdrNrGes);

        // eine Eingangsrechnung hat 0..1 Erlösgruppe
        builder.HasOne(e => e.Abteilung)
            .WithMany()
            .HasForeignKey(p => p.DbErloesgruppe);

        // eine Eingangsrechnung hat 0..n Buchungen
        builder.HasMany(d => d.Buchungen).WithOne().HasForeignKey(k => k.EingangsRechnungsId);

        // eine Eingangsrechnung hat 0..n Zahlungen
        builder.HasMany(d => d.Zahlungen).WithOne().HasForeignKey(k => k.EingangsRechnungId);
    }
}
