/*
 * Declares Id as the primary key of PsRabattVereinbarungen and leaves all remaining columns to
 * Entity Framework Core conventions.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel;

internal class PsRabattVereinbarungenEntityTypeConfiguration : IEntityTypeConfiguration<PsRabattVereinbarungen>
{
    public void Configure(EntityTypeBuilder<PsRabattVereinbarungen> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
