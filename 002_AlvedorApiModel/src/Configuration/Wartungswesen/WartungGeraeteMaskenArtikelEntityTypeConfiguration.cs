/*
 * Maps WartungGeraeteMaskenArtikel to the WartungsGeraeteMaskenArtikel table, keyed by Id.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungGeraeteMaskenArtikelEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraeteMaskenArtikel>
{
    public void Configure(EntityTypeBuilder<WartungGeraeteMaskenArtikel> builder)
    {
        builder.ToTable("WartungsGeraeteMaskenArtikel");
        builder.HasKey(a => a.Id);
        // WartungGeraeteMasken uses GeraeteMaskenId as the foreign key for its Artikel collection,
        // so both files must name the same property.
        builder.Property(e => e.GeraeteMaskenId).HasColumnName("FkGeraeteMaskenId");
    }
}
