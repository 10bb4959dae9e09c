/*
 * Declares Reparaturnummer as the primary key of GumvReparatur, so Entity Framework Core tracks
 * and updates repair rows by that value.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvReparaturEntityTypeConfiguration : IEntityTypeConfiguration<GumvReparatur>
{
    public void Configure(EntityTypeBuilder<GumvReparatur> builder)
    {
        builder.HasKey(e => e.Reparaturnummer);
    }
}
