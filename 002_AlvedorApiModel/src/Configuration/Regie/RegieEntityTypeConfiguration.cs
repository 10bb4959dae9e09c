/*
 * Maps the Regie entity for Entity Framework Core with ProjNr as key. Five many-to-one links tie
 * it to three address records, a category and a department, each through its own foreign-key
 * property.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Regie.Regie>
    {
        public void Configure(EntityTypeBuilder<Entities.Regie.Regie> builder)
        {
            builder.HasKey(e => e.ProjNr);
            // KategorieId reads the column named Kategorie, and the Kategorie link below uses
            // KategorieId as its foreign key.
            builder.Property(e => e.KategorieId).HasColumnName("Kategorie");

            builder.HasOne(e => e.ProjektAdresse)
                .WithMany()
                .HasForeignKey(p => p.ProjAdr);

            builder.HasOne(e => e.RechnungsAdresse)
                .WithMany()
                .HasForeignKey(p => p.RechAdr);

            builder.HasOne(e => e.BauherrenAdresse)
                .WithMany()
                .HasForeignKey(p => p.BauHrAdr);

            // This is the only link here that names an inverse collection, RegieKategorien, so a
            // category can list its Regie rows.
            builder.HasOne(e => e.Kategorie)
                .WithMany(a => a.RegieKategorien)
                .HasForeignKey(p => p.KategorieId);

            builder.HasOne(e => e.Abteilung)
                .WithMany()
                .HasForeignKey(p => p.AbtNr);
        }
    }
}
