/*
 * Maps the MontJourn hierarchy with key MontJournId and renamed columns for the contact person and
 * category keys. It links to a category, a delivery address, a billing address, a department and a
 * schedule entry. A discriminator on Vorgangsart decides which subclass each row loads as.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournWWV2EntityTypeConfiguration : IEntityTypeConfiguration<MontJourn>, Contracts.IWartungV2
    {
        public void Configure(EntityTypeBuilder<MontJourn> builder)
        {
            builder.HasKey(e => e.MontJournId);

			builder.Property(e => e.LieferAdresseAnsprechpartnerId)
				.HasColumnName("fkAnsprechpartnerIDLieferAdr");

			builder.Property(e => e.RechnungAdresseAnsprechpartnerId)
				.HasColumnName("fkAnsprechpartnerIDRechAdr");

			// KategorieId uses the column Kategorie, which is also the foreign key column of the
			// Kategorie navigation below.
			builder.Property(e => e.KategorieId)
				.HasColumnName("Kategorie");

			builder.HasOne<KategorienVerzeichnisStruktur>(e => e.Kategorie)
				.WithMany()
				.HasForeignKey(e => e.KategorieId);

			builder.HasOne(e => e.Adresse)
				.WithMany()
				.HasForeignKey(e => e.AdrNrGes);

			// RechAdrNrGes is a second, separate address key, so delivery and billing addresses
			// can point to different rows.
			builder.HasOne(e => e.RechnungsAdresse)
				.WithMany()
				.HasForeignKey(e => e.RechAdrNrGes);

			builder.HasOne(e => e.Abteilung)
				.WithMany()
				.HasForeignKey(p => p.AbtNr);

			// Montageauftrag on MontStrgTermin is the inverse collection, so one schedule entry
			// can hold several jobs via TerminId.
			builder.HasOne(e => e.MontStrgTermin)
				.WithMany(t => t.Montageauftrag)
				.HasForeignKey(a => a.TerminId);

			// All types share one table, and EF Core reads Vorgangsart to choose the CLR type. For
			// example, a row with Regie loads as MontJournRegie and one with Sonstiges loads as
			// the base MontJourn. NichtZugewiesen maps to MontJournWartungAuftrag, while Wartung
			// maps to MontJournWartungAuftragV2. A Vorgangsart value not listed here has no type
			// to load as.
			builder.HasDiscriminator(a => a.Vorgangsart)
						 .HasValue<MontJournProjekt>(Vorgangsart.Projekt)
						 .HasValue<MontJournRegie>(Vorgangsart.Regie)
						 .HasValue<MontJournWartungAuftragV2>(Vorgangsart.Wartung)
						 .HasValue<MontJournWartungAuftrag>(Vorgangsart.NichtZugewiesen)
						 .HasValue<MontJournMobilerMonteur>(Vorgangsart.MobilerMonteur)
						 .HasValue<MontJourn>(Vorgangsart.Sonstiges);
		}
    }
}
