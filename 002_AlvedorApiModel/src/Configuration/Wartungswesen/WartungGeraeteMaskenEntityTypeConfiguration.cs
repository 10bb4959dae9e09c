/*
 * Maps WartungGeraeteMasken to WartungsGeraeteMasken, keyed by GeraeteMaskenId, with a one-to-many
 * list of mask articles.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;
internal class WartungGeraeteMaskenEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraeteMasken>
{
    public void Configure(EntityTypeBuilder<WartungGeraeteMasken> builder)
    {
        builder.ToTable("WartungsGeraeteMasken");
        builder.HasKey(a => a.GeraeteMaskenId);
        // The article has no navigation back; each row reaches its mask only through its own
        // GeraeteMaskenId value.
        builder.HasMany(e => e.Artikel).WithOne().HasForeignKey(d => d.GeraeteMaskenId);
    }
}
