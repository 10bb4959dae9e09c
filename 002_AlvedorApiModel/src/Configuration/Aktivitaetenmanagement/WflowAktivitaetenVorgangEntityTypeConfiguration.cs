/*
 * Gives each activity subtype from the base discriminator its own relation through VorgangsNr. The
 * target depends on the subtype: a project, a Regie job, an incoming invoice, an order, an address
 * or a maintenance system. So the meaning of a VorgangsNr value depends on the row's Vorgang kind.
 * Each principal's Aktivitaeten collection holds only activities of the matching subtype.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement
{
    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenProjekt.
    /// </summary>
    internal class WflowAktivitaetenProjektEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenProjekt>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenProjekt> builder)
        {
            // For project activities, VorgangsNr holds the project's key.
            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(d => d.VorgangsNr);
        }
    }

    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenRegie.
    /// </summary>
    internal class WflowAktivitaetenRegieEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenRegie>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenRegie> builder)
        {
            // For Regie activities, VorgangsNr refers to the Regie record.
            builder.HasOne(d => d.Regie)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(d => d.VorgangsNr);
        }
    }

    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenEingangsrechnung.
    /// </summary>
    internal class WflowAktivitaetenEingangsrechnungEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenEingangsrechnung>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenEingangsrechnung> builder)
        {
            // Unlike the other subtypes, this link targets ErNummer instead of RebEinRechnung's
            // primary key. VorgangsNr must therefore match an invoice's ErNummer, which EF Core
            // treats as an alternate key.
            builder.HasOne<RebEinRechnung>(d => d.Eingangsrechnung)
                .WithMany(p => p.Aktivitaeten)
                .HasPrincipalKey(d => d.ErNummer)
                .HasForeignKey(d => d.VorgangsNr);
        }
    }

    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenBestellung.
    /// </summary>
    internal class WflowAktivitaetenBestellungEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenBestellung>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenBestellung> builder)
        {
            // For order activities, VorgangsNr refers to the order.
            builder.HasOne(d => d.Bestellung)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(b => b.VorgangsNr);
        }
    }

    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenAdresse.
    /// </summary>
    internal class WflowAktivitaetenAdresseEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenAdresse>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenAdresse> builder)
        {
            // For address activities, VorgangsNr points to the address as the process itself. This
            // is separate from Hauptadresse in the base mapping.
            builder.HasOne(d => d.Adresse)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(b => b.VorgangsNr);
        }
    }

    /// <summary>
    /// Konfiguration der Entität WflowAktivitaetenWartAnlage.
    /// </summary>
    internal class WflowAktivitaetenWartAnlageEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenWartAnlage>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenWartAnlage> builder)
        {
            // For maintenance activities, VorgangsNr refers to the maintenance system.
            builder.HasOne(d => d.WartungsAnlage)
                .WithMany(p => p.Aktivitaeten)
                .HasForeignKey(b => b.VorgangsNr);
        }
    }
}
