/*
 * Registers Id as the primary key of GumvGeraeteBlock for Entity Framework Core and leaves every
 * other column to convention-based mapping.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvGeraeteBlockEntityTypeConfiguration : IEntityTypeConfiguration<GumvGeraeteBlock>
{
    public void Configure(EntityTypeBuilder<GumvGeraeteBlock> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
