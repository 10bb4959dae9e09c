/*
 * Tells EF Core that SonderPreisKey identifies each AdrSonderPreise row; no other mapping is
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrSonderPreiseEntityTypeConfiguration : IEntityTypeConfiguration<AdrSonderPreise>
{
    public void Configure(EntityTypeBuilder<AdrSonderPreise> builder)
    {
        builder.HasKey(e => e.SonderPreisKey);
    }
}
