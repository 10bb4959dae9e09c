/*
 * Sets IdWartGeraete as the key of WartGeraete; the name matches neither Id nor WartGeraeteId, so
 * convention alone would not find it.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartGeraeteEntityTypeConfiguration : IEntityTypeConfiguration<WartGeraete>
{
    public void Configure(EntityTypeBuilder<WartGeraete> builder)
    {
        builder.HasKey(e => e.IdWartGeraete);
    }
}
