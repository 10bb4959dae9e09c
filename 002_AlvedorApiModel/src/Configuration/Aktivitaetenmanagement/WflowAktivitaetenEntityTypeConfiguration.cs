/*
 * Sets up how EF Core stores activities: the key, converted date and enum columns, links to lookup
 * tables, child collections, addresses, an appointment, a department and the inheritance split.
 * All activity kinds share one table, and the Vorgang column picks the CLR type for each row. For
 * example, a row with AktivitaetVorgangsart.Projekt loads as WflowAktivitaetenProjekt, while
 * Unbekannt loads as the base WflowAktivitaeten. The subtype configurations add each kind's own
 * relation on top of this one.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement
{
    /// <summary>
    /// Konfiguration der Entität WflowAktivitaeten.
    /// </summary>
    internal class WflowAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaeten>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaeten> builder)
        {
            // Primary Key
            builder.HasKey(e => e.AktivitaetenId);

            // Properties
            builder.Property(e => e.DatumZuErledigenBis)
                .HasConversion(new DateTimeLegacyValueConverter());

            // Like DatumZuErledigenBis, this date goes through DateTimeLegacyValueConverter, which
            // EF Core applies on every read and write of the column.
            builder.Property(e => e.MeilensteinDatum)
                .HasConversion(new DateTimeLegacyValueConverter());

            // The enum is stored through its own converter instead of EF Core's default integer
            // mapping.
            builder.Property(e => e.AktiveRueckmeldungArt)
                .HasConversion(new AktiveRueckmeldungArtValueConverter());

            // The store type is forced to smallint, so values must fit its 16-bit range.
            builder.Property(e => e.Anlagenart)
                .HasColumnType("smallint");

            // Relationen
            builder.Property(d => d.ArtId)
                .HasColumnName("Art");

            // ArtId, mapped to the column Art just above, is the foreign key here. Prioritaet and
            // Selekt follow the same pattern: rename the column, then relate.
            builder.HasOne(d => d.Art)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(d => d.ArtId);

            builder.Property(d => d.PrioritaetId)
                .HasColumnName("Prioritaet");

            builder.HasOne(d => d.Prioritaet)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(d => d.PrioritaetId);

            builder.Property(d => d.SelektId)
                .HasColumnName("Selekt");

            builder.HasOne(d => d.Selekt)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(d => d.SelektId);

            // Infos, Users and Hilfreich are child rows that point back through AktivitaetenId.
            builder.HasMany(d => d.Infos)
                .WithOne(p => p.Aktivitaet)
                .HasForeignKey(d => d.AktivitaetenId);

            builder.HasMany(d => d.Users)
                .WithOne(p => p.Aktivitaet)
                .HasForeignKey(d => d.AktivitaetenId);

            builder.HasMany(a => a.Hilfreich)
                .WithOne(h => h.Aktivitaet)
                .HasForeignKey(h => h.AktivitaetenId);

            // Only the column name is set here; no relation in this configuration uses
            // EigentuemerId.
            builder.Property(d => d.EigentuemerId)
                .HasColumnName("Eigentuemer");

            // Hauptadresse
            builder.HasOne(d => d.Hauptadresse)
                .WithMany()
                .HasForeignKey(d => d.AdrNrGes);

            // Ansprechpartner
            builder.HasOne(a => a.Ansprechpartner)
                .WithMany()
                .HasForeignKey(a => a.AnsprechpartnerId)
                .IsRequired(false);

            // Termin is the one principal here that lists its activities. Ansprechpartner is
            // explicitly optional, so an activity may have no contact.
            builder.HasOne(d => d.Termin)
                .WithMany(t => t.Aktivitaeten)
                .HasForeignKey(d => d.TerminId);

            // WflowAbteilung -> ErlGrp
            builder.HasOne(e => e.Abteilung)
                .WithMany()
                .HasForeignKey(p => p.AbteilungsNr);

            // Vererbung
            builder.HasDiscriminator(a => a.Vorgang)
                .HasValue<WflowAktivitaetenProjekt>(AktivitaetVorgangsart.Projekt)
                .HasValue<WflowAktivitaetenRegie>(AktivitaetVorgangsart.Regie)
                .HasValue<WflowAktivitaetenWartAnlage>(AktivitaetVorgangsart.WartAnlage)
                .HasValue<WflowAktivitaetenAdresse>(AktivitaetVorgangsart.Adresse)
                .HasValue<WflowAktivitaetenBestellung>(AktivitaetVorgangsart.Bestellung)
                .HasValue<WflowAktivitaetenEingangsrechnung>(AktivitaetVorgangsart.Eingangsrechnung)
                .HasValue<WflowAktivitaetenSonstiges>(AktivitaetVorgangsart.Sonstiges)
                .HasValue<WflowAktivitaeten>(AktivitaetVorgangsart.Unbekannt);
        }
    }
}
