/*
 * Declares LagerNr as primary key of LagerArtikelQualifikation; unlike the hptl_ mappings, no
 * table name is set, so conventions pick it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class LagerArtikelQualifikationEntityTypeConfiguration : IEntityTypeConfiguration<LagerArtikelQualifikation>
{
    public void Configure(EntityTypeBuilder<LagerArtikelQualifikation> builder)
    {
        builder.HasKey(e => e.LagerNr);
    }
}
