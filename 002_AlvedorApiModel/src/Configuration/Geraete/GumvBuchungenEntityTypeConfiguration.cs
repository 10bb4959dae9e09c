/*
 * Tells Entity Framework Core that GumvBuchungen rows are identified by BuchungsId and leaves all
 * other mapping to the framework's conventions.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvBuchungenEntityTypeConfiguration : IEntityTypeConfiguration<GumvBuchungen>
{
    public void Configure(EntityTypeBuilder<GumvBuchungen> builder)
    {
        builder.HasKey(e => e.BuchungsId);
    }
}
