/*
 * Configures the MontJourn table for Entity Framework Core: its key, renamed foreign-key columns,
 * references to category, delivery and billing addresses, department, appointment and main fitter,
 * and table-per-hierarchy inheritance. The Vorgangsart column of each row decides which MontJourn
 * subclass EF materialises. The subclass configurations in this folder then add each subtype's own
 * relation through VorgangsNr, so that shared column points at a different table depending on the
 * row's Vorgangsart.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournEntityTypeConfiguration : IEntityTypeConfiguration<MontJourn>, Contracts.IWartungV1
    {
        public void Configure(EntityTypeBuilder<MontJourn> builder)
        {
            builder.HasKey(e => e.MontJournId);

            builder.Property(e => e.LieferAdresseAnsprechpartnerId)
                   .HasColumnName("fkAnsprechpartnerIDLieferAdr");

            builder.Property(e => e.RechnungAdresseAnsprechpartnerId)
                   .HasColumnName("fkAnsprechpartnerIDRechAdr");

            builder.Property(e => e.KategorieId)
                   .HasColumnName("Kategorie");

            // smallint overrides the column type EF would otherwise infer from the property type.
            builder.Property(e => e.Anlagenart)
                   .HasColumnType("smallint");

            // WithMany() with no argument makes the relation one-directional: Kategorie gets no
            // collection back to the journal entries.
            builder.HasOne(e => e.Kategorie)
                   .WithMany()
                   .HasForeignKey(e => e.KategorieId);

            builder.HasOne(e => e.Adresse)
                   .WithMany()
                   .HasForeignKey(e => e.AdrNrGes);

            builder.HasOne(e => e.RechnungsAdresse)
                   .WithMany()
                   .HasForeignKey(e => e.RechAdrNrGes);

            builder.HasOne(e => e.Abteilung)
                   .WithMany()
                   .HasForeignKey(p => p.AbtNr);

            // Unlike the lookups around it, this relation has an inverse collection, so a
            // MontStrgTermin can list its journal entries through Montageauftrag.
            builder.HasOne(e => e.MontStrgTermin)
                   .WithMany(t => t.Montageauftrag)
                   .HasForeignKey(a => a.TerminId);

            builder.HasOne(e => e.HauptmonteurPersonal)
                   .WithMany()
                   .HasForeignKey(e => e.Hauptmonteur);


            // Vorgangsart is the discriminator. For example, a row with Vorgangsart.Regie loads as
            // MontJournRegie, and Vorgangsart.None yields the base MontJourn. A Vorgangsart value
            // not listed here has no type mapped to it.
            builder.HasDiscriminator(a => a.Vorgangsart)
                   .HasValue<MontJournProjekt>(Vorgangsart.Projekt)
                   .HasValue<MontJournRegie>(Vorgangsart.Regie)
                   .HasValue<MontJournWartungAuftrag>(Vorgangsart.WartungAuftrag)
                   .HasValue<MontJournWartungAuftragV2>(Vorgangsart.WartungAuftragV2)
                   .HasValue<MontJournMobilerMonteur>(Vorgangsart.MobilerMonteur)
                   .HasValue<MontJourn>(Vorgangsart.None);
        }
    }
}
