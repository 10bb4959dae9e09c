/*
 * Maps the RegieBase hierarchy onto the table Regie, keyed by ProjNr. Several properties get
 * differing column names, and Preiskennzeichen passes through RegiePreiskennzeichenConverter on
 * every read and write. The navigations to addresses, Kategorie, Abteilung and Positionen are tied
 * to their foreign keys, and the boolean Wartung column picks the subtype each row loads as.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieBaseEntityTypeConfiguration : IEntityTypeConfiguration<RegieBase>
    {
        public void Configure(EntityTypeBuilder<RegieBase> builder)
        {
            builder.ToTable("Regie");
            builder.HasKey(e => e.ProjNr);
            // StatusKey exists on the class but has no column, so EF Core neither loads nor saves
            // it.
            builder.Ignore(e => e.StatusKey);
            builder.Property(e => e.KategorieId).HasColumnName("Kategorie");
            builder.Property(e => e.ExterneAuftragsnr).HasColumnName("AuftragsNr");
            builder.Property(e => e.LieferAdresseAnsprechpartnerId).HasColumnName("fkAnsprechpartnerIDLiefAdr");
            builder.Property(e => e.RechnungAdresseAnsprechpartnerId).HasColumnName("fkAnsprechpartnerIDRechAdr");
            builder.Property(e => e.KommissionAdresseAnsprechpartnerId).HasColumnName("fkAnsprechpartnerIDKommAdr");
            builder.Property(e => e.Preiskennzeichen).HasColumnName("PreisKZ").HasConversion(new RegiePreiskennzeichenConverter());
            // Abteilungsnummer is stored as SQL float and also serves as the foreign key to
            // Abteilung below, so its type has to stay compatible with that key.
            builder.Property(e => e.Abteilungsnummer).HasColumnName("AbtNr").HasColumnType("float");

            builder.HasOne(e => e.ProjektAdresse).WithMany().HasForeignKey(p => p.BauHrAdr);
            builder.HasOne(e => e.RechnungsAdresse).WithMany().HasForeignKey(p => p.ProjAdr);
            builder.HasOne(e => e.BauherrenAdresse).WithMany().HasForeignKey(p => p.RechAdr);
            builder.HasOne(e => e.Kategorie).WithMany(a => a.RegieKategorien).HasForeignKey(p => p.KategorieId);
            builder.HasOne(e => e.Abteilung).WithMany().HasForeignKey(p => p.Abteilungsnummer);

            // Each Positionen entry points back through Regieauftrag and holds the parent's ProjNr
            // in PosProj.
            builder.HasMany(e => e.Positionen).WithOne(p => p.Regieauftrag).HasForeignKey(e => e.PosProj);
            // A row with Wartung true materialises as RegieWartung and a row with false as Regie;
            // on insert EF Core writes the value from the entity's type.
            builder.HasDiscriminator(e => e.Wartung)
                .HasValue<RegieWartung>(true)
                .HasValue<Entities.Regie.Regie>(false);
        }
    }
}
