/*
 * Maps WartungGeraeteArtikel to the WartungsGeraeteArtikel table, keyed by Id.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungGeraeteArtikelEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraeteArtikel>
{
    public void Configure(EntityTypeBuilder<WartungGeraeteArtikel> builder)
    {
        builder.ToTable("WartungsGeraeteArtikel");
        builder.HasKey(a => a.Id);
        // WartungGeraete uses GeraeteId as the foreign key for its Artikel collection, so renaming
        // it means changing both configurations.
        builder.Property(e => e.GeraeteId).HasColumnName("FkGeraeteId");
    }
}
