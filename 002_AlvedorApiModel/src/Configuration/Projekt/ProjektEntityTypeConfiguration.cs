/*
 * Maps Projekt onto its table with ProjNr as the key, giving several properties explicit column
 * names or types and passing two dates through DateTimeLegacyValueConverter. It also declares the
 * links to addresses, category, qualification, department and positions, and only Kategorie gets a
 * collection back to projects.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class ProjektEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Projekt.Projekt>
    {
        public void Configure(EntityTypeBuilder<Entities.Projekt.Projekt> builder)
        {
            builder.HasKey(e => e.ProjNr);

            builder.Property(e => e.AuftragsSumme).HasColumnType("float");

            builder.Property(e => e.AbtNr).HasColumnType("float");

            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");

            // Beginn and FertigStellung go through DateTimeLegacyValueConverter on every read and
            // write.
            builder.Property(e => e.Beginn)
                .HasConversion(new DateTimeLegacyValueConverter());

            builder.Property(e => e.FertigStellung)
                .HasConversion(new DateTimeLegacyValueConverter());

            builder.Property(e => e.KategorieId)
                .HasColumnName("Kategorie");

            builder.Property(e => e.QualifikationId)
                .HasColumnName("Qualifikation");

            builder.Property(e => e.ExterneAuftragsnr)
                .HasColumnName("AuftragsNr");

            // These column names contain the letter Ä while the properties spell it Ae, so without
            // these mappings EF would look for columns that do not exist.
            builder.Property(e => e.FertigstellungsgradLetzteAenderung)
                .HasColumnName("FertigstellungsgradLetzteÄnderung");

            builder.Property(e => e.FestpreisLetzteAenderung)
                .HasColumnName("FestpreisLetzteÄnderung");

            builder.Property(e => e.ZahlungskonditionenLetzteAenderung)
                .HasColumnName("ZahlungskonditionenLetzteÄnderung");

            // Each address role has its own foreign key column, and the empty WithMany() means the
            // address entity has no navigation back to projects.
            builder.HasOne(e => e.ProjektAdresse).WithMany().HasForeignKey(p => p.ProjAdr);

            builder.HasOne(e => e.RechnungsAdresse).WithMany().HasForeignKey(p => p.RechAdr);

            builder.HasOne(e => e.ArchitektenAdresse).WithMany().HasForeignKey(p => p.ArchAdr);

            builder.HasOne(e => e.BauherrenAdresse).WithMany().HasForeignKey(p => p.BauHrAdr);

            builder.HasOne(e => e.Kategorie).WithMany(a => a.ProjektKategorien).HasForeignKey(p => p.KategorieId);

            builder.HasOne(e => e.Qualifikation).WithMany().HasForeignKey(p => p.QualifikationId);

            builder.HasOne(e => e.Abteilung).WithMany().HasForeignKey(p => p.AbtNr);

            // Positions reference their project through PosProj and have no navigation back to
            // Projekt.
            builder.HasMany(e => e.Positionen).WithOne().HasForeignKey(p => p.PosProj);
        }
    }
}
