/*
 * Maps WartungVorschau to the WartungsVorschau table, keyed on AnlageNr, and gives it a
 * one-to-many link to its monthly rows.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungVorschauEntityTypeConfiguration : IEntityTypeConfiguration<WartungVorschau>
    {
        public void Configure(EntityTypeBuilder<WartungVorschau> builder)
        {
            builder.ToTable("WartungsVorschau");
            builder.HasKey(e => e.AnlageNr);

            // Each WartungVorschauMonat points back through its own AnlageNr, so Monate holds the
            // rows whose AnlageNr equals this entity's key.
            builder
                .HasMany(e => e.Monate)
                .WithOne(m => m.Anlage)
                .HasForeignKey(m => m.AnlageNr);
        }
    }
}
