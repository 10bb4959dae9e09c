/*
 * Tells EF Core that VerknuepfungsKey identifies each AdrVerknuepfungen row; no other mapping is
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrVerknuepfungenEntityTypeConfiguration : IEntityTypeConfiguration<AdrVerknuepfungen>
{
    public void Configure(EntityTypeBuilder<AdrVerknuepfungen> builder)
    {
        builder.HasKey(e => e.VerknuepfungsKey);
    }
}
