/*
 * Sets IdWartGridMasken as the key of WartGridMasken, which EF Core's Id or TypeNameId convention
 * would not pick up by itself.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartGridMaskenEntityTypeConfiguration : IEntityTypeConfiguration<WartGridMasken>
{
    public void Configure(EntityTypeBuilder<WartGridMasken> builder)
    {
        builder.HasKey(e => e.IdWartGridMasken);
    }
}
