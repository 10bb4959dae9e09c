/*
 * Maps HptlLagerArtikelQuantifikation to hptl_LagerArtikelQuantifikation with Id as key and links
 * each row to its Lagerort through LagerortId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class HptlLagerArtikelQuantifikationEntityTypeConfiguration : IEntityTypeConfiguration<HptlLagerArtikelQuantifikation>
{
    public void Configure(EntityTypeBuilder<HptlLagerArtikelQuantifikation> builder)
    {
        builder.ToTable("hptl_LagerArtikelQuantifikation");

        builder.HasKey(e => e.Id);

        // real is SQL Server's single-precision float type, so LagerBestand keeps only about seven
        // significant digits.
        builder.Property(p => p.LagerBestand).HasColumnType("real");

        // WithMany() without a navigation gives the Lagerort side no collection of these rows.
        builder.HasOne(p => p.Lagerort)
            .WithMany()
            .HasForeignKey(p => p.LagerortId);
    }
}
