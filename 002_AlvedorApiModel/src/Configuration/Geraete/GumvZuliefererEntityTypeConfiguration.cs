/*
 * Gives GumvZulieferer the primary key Id for Entity Framework Core, and every other column
 * follows the default naming conventions.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvZuliefererEntityTypeConfiguration : IEntityTypeConfiguration<GumvZulieferer>
{
    public void Configure(EntityTypeBuilder<GumvZulieferer> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
