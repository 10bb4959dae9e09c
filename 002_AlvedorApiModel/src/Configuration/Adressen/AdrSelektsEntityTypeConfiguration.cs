/*
 * Sets SelektId as the primary key of AdrSelekts, referenced by the address columns "Selekt1" and
 * "Selekt2".
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrSelektsEntityTypeConfiguration : IEntityTypeConfiguration<AdrSelekts>
{
    public void Configure(EntityTypeBuilder<AdrSelekts> builder)
    {
        builder.HasKey(e => e.SelektId);
    }
}
