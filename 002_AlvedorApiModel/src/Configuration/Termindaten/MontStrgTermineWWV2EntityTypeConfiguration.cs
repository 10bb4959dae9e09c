/*
 * Configures MontStrgTermine as a second mapping of the same table under the IWartungV2 marker. It
 * repeats the key, the ignored ids, the Status and Typ converters and the shared navigations from
 * the IWartungV1 class. Unlike that class, it leaves TerminArt, Anlagenart, TerminVon and
 * TerminBis to convention. Its discriminator also assigns NichtZugewiesen to
 * MontStrgTermineWartungsAuftrag.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTermineWWV2EntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTermine>, Contracts.IWartungV2
    {
        public void Configure(EntityTypeBuilder<MontStrgTermine> builder)
        {
            builder.HasKey(e => e.TerminId);
            builder.ToTable("MontStrgTermine");

            // Ignoring these properties keeps them out of queries and saves, so only the converted
            // Status and Typ values reach the table.
            builder.Ignore(e => e.StatusId);
            builder.Ignore(e => e.TypId);

            // Only Status and Typ are converted here. The date range gets no legacy converter in
            // this mapping and keeps the provider's default date handling.
            builder.Property(e => e.Status).HasConversion(new TerminStatusConverter());
            builder.Property(e => e.Typ).HasConversion(new TerminTypConverter());

            // Navigations
            builder.HasMany(d => d.MontStrgPers)
                .WithOne(p => p.Termin)
                .HasForeignKey(d => d.TerminId);
            // The foreign key column keeps the name Adresse while the C# property is
            // AdresseKuerzel, which leaves that name free for the navigation.
            builder.Property(e => e.AdresseKuerzel).HasColumnName("Adresse");
            builder.HasOne<AdrAdressen>(e => e.Adresse)
                .WithMany()
                .HasForeignKey(p => p.AdresseKuerzel);
            // Both user-defined status and user-defined type reference MontStrgEinstellungen
            // through separate keys, and neither has a collection back to the appointments.
            builder.HasOne<MontStrgEinstellungen>(e => e.BenutzerStatus)
                .WithMany()
                .HasForeignKey(p => p.BStatus);
            builder.HasOne<MontStrgEinstellungen>(e => e.BenutzerTyp)
                .WithMany()
                .HasForeignKey(p => p.BTyp);

            // Typ selects the subtype when rows are loaded. Sonstige, Urlaub, Schule, Telefonat,
            // Krank and Benutzereigen map as in the IWartungV1 class, and NichtDefiniert rows stay
            // MontStrgTermine.
            builder
                .HasDiscriminator(t => t.Typ)
                .HasValue<MontStrgTermineProjekt>(Values.TerminTyp.Projekt)
                .HasValue<MontStrgTermineRegie>(Values.TerminTyp.Regie)
                .HasValue<MontStrgTermineWartungsAuftrag>(Values.TerminTyp.Wartung)
                .HasValue<MontStrgTermineWartungsAuftrag>(Values.TerminTyp.NichtZugewiesen)
                .HasValue<MontStrgTermineWartungsAuftragV2>(Values.TerminTyp.Wartung)
                .HasValue<MontStrgTerminSonstige>(Values.TerminTyp.Sonstige)
                .HasValue<MontStrgTerminUrlaub>(Values.TerminTyp.Urlaub)
                .HasValue<MontStrgTerminSchule>(Values.TerminTyp.Schule)
                .HasValue<MontStrgTerminTelefonat>(Values.TerminTyp.Telefonat)
                .HasValue<MontStrgTerminKrank>(Values.TerminTyp.Krank)
                .HasValue<MontStrgTerminBenutzereigen>(Values.TerminTyp.Benutzereigen)
                .HasValue<MontStrgTermine>(Values.TerminTyp.NichtDefiniert);
        }
    }
}
