/*
 * Sets IndexState as the primary key of ArtikelToSyncMobilerMonteurState. The explicit call is
 * needed because EF Core only infers keys named Id or the type name followed by Id.
 */
using Alvedor.Api.Model.Entities.ArtikelSyncMobMontV2;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.ArtikelSyncMobMontV2;

internal class ArtikelToSyncMobilerMonteurStateEntityTypeConfiguration : IEntityTypeConfiguration<ArtikelToSyncMobilerMonteurState>
{
    public void Configure(EntityTypeBuilder<ArtikelToSyncMobilerMonteurState> builder)
    {
        builder.HasKey(e => e.IndexState);
    }
}
