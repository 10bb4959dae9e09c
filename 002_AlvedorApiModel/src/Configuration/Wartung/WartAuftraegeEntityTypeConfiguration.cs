/*
 * Maps WartAuftraege for EF Core with AuftragsNr as key. It renames columns whose names differ
 * from the properties and stores Status as a string code through WartAuftragStatusConverter. It
 * also links each order to its Anlage, a category, an Abteilung and an address.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAuftraegeEntityTypeConfiguration : IEntityTypeConfiguration<WartAuftraege>
{
    public void Configure(EntityTypeBuilder<WartAuftraege> builder)
    {
        builder.HasKey(e => e.AuftragsNr);

        builder.Property(e => e.KategorieId)
            .HasColumnName("Kategorie");

        builder.Property(e => e.MontStrgTermineId)
            .HasColumnName("FkMontStrgTermine");

        // AbtNr gets the store type float and also serves below as the foreign key to Abteilung.
        builder.Property(e => e.AbtNr)
            .HasColumnType("float");

        // Status is written as a one-character code, e.g. PositionenAngelegt is stored as "3".
        builder.Property(e => e.Status)
            .HasConversion(new WartAuftragStatusConverter());

        // This is the same relationship WartAnlagenEntityTypeConfiguration declares from the
        // Anlage side.
        builder.HasOne<WartAnlagen>(e => e.Anlage)
            .WithMany(a => a.WartAuftraege)
            .HasForeignKey(e => e.AnlagenNr);

        builder.HasOne<KategorienVerzeichnisStruktur>(a => a.Kategorie)
          .WithMany(e => e.WartAuftragKategorien)
          .HasForeignKey(e => e.KategorieId);

        builder.HasOne(e => e.Abteilung)
          .WithMany()
          .HasForeignKey(p => p.AbtNr);

        builder.HasOne(e => e.AuftragAdresse)
          .WithMany()
          .HasForeignKey(p => p.ProjAdr);

    }
}
