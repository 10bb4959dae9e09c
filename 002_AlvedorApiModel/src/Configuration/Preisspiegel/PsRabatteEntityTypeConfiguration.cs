/*
 * Declares Id as the primary key of PsRabatte; its other columns follow Entity Framework Core
 * conventions.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel;

internal class PsRabatteEntityTypeConfiguration : IEntityTypeConfiguration<PsRabatte>
{
    public void Configure(EntityTypeBuilder<PsRabatte> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
