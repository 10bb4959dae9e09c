/*
 * Maps HptlLagerArtikelQualifikation to hptl_LagerArtikelQualifikation keyed by LagerNr, stores
 * Einheit in column MengenEH, and links it to many quantification rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class HptlLagerArtikelQualifikationEntityTypeConfiguration : IEntityTypeConfiguration<HptlLagerArtikelQualifikation>
{
    public void Configure(EntityTypeBuilder<HptlLagerArtikelQualifikation> builder)
    {
        builder.ToTable("hptl_LagerArtikelQualifikation");

        builder.HasKey(e => e.LagerNr);

        builder.Property(p => p.Einheit).HasColumnName("MengenEH");

        // WithOne() without a navigation gives the dependent rows no reference back; their LagerNr
        // property is the foreign key matching this entity's LagerNr key.
        builder.HasMany(e => e.ArtikelQuantifikationen).WithOne()
            .HasForeignKey(e => e.LagerNr);

    }
}
