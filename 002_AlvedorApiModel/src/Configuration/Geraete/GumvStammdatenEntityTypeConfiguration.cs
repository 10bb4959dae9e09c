/*
 * Declares Geraetenummer as the primary key of GumvStammdaten, so Entity Framework Core identifies
 * each row by that number alone.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvStammdatenEntityTypeConfiguration : IEntityTypeConfiguration<GumvStammdaten>
{
    public void Configure(EntityTypeBuilder<GumvStammdaten> builder)
    {
        builder.HasKey(e => e.Geraetenummer);
    }
}
