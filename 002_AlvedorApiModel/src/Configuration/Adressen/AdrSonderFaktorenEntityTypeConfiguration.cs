/*
 * Tells EF Core that SonderFaktorKey identifies each AdrSonderFaktoren row; no other mapping is
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrSonderFaktorenEntityTypeConfiguration : IEntityTypeConfiguration<AdrSonderFaktoren>
{
    public void Configure(EntityTypeBuilder<AdrSonderFaktoren> builder)
    {
        builder.HasKey(e => e.SonderFaktorKey);
    }
}
