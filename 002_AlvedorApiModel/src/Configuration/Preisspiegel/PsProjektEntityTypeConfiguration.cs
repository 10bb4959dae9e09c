/*
 * Declares Id as the primary key of PsProjekt; its other columns follow Entity Framework Core
 * conventions.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel;

internal class PsProjektEntityTypeConfiguration : IEntityTypeConfiguration<PsProjekt>
{
    public void Configure(EntityTypeBuilder<PsProjekt> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
