/*
 * Maps RaumbuchVerzeichnisStrukturWartung keyed on IdVz. Its Geraete collection is filled from
 * rows whose Raumzuordnung holds that IdVz, with no navigation back from the Geraete side.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class RaumbuchVerzeichnisStrukturWartungEntityTypeConfiguration : IEntityTypeConfiguration<RaumbuchVerzeichnisStrukturWartung>
{
    public void Configure(EntityTypeBuilder<RaumbuchVerzeichnisStrukturWartung> builder)
    {
        builder.HasKey(e => e.IdVz);

        builder
            .HasMany(e => e.Geraete)
            .WithOne()
            .HasForeignKey(d => d.Raumzuordnung);
    }
}
