/*
 * Configures PsBietergruppeBieterkopf as a linking entity between a Bietergruppe and a Bieterkopf,
 * with its own Id key plus one foreign key to each side.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsBietergruppeBieterkopfEntityTypeConfiguration : IEntityTypeConfiguration<PsBietergruppeBieterkopf>
    {
        public void Configure(EntityTypeBuilder<PsBietergruppeBieterkopf> builder)
        {
            builder.HasKey(e => e.Id);

            // The property names differ from the table columns, so both keys are mapped to the
            // Fk-prefixed column names, and renaming them here changes the generated SQL.
            builder.Property(e => e.GruppenId).HasColumnName("FkGruppenId");

            builder.Property(e => e.BieterKopfId).HasColumnName("FkBieterKopfId");

            // Both relationships reuse the renamed properties as foreign keys, so the Fk columns
            // join the tables and each side lists these rows in its GruppenKoepfe collection.
            builder.HasOne(d => d.Bieterkopf)
                .WithMany(p => p.GruppenKoepfe)
                .HasForeignKey(d => d.BieterKopfId);

            builder.HasOne(d => d.Bietergruppe)
                .WithMany(p => p.GruppenKoepfe)
                .HasForeignKey(d => d.GruppenId);
        }
    }
}
