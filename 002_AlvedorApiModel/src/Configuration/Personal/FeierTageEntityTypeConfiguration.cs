/*
 * Declares Id as the primary key of FeierTage and leaves every other column to Entity Framework
 * Core conventions.
 */
using Alvedor.Api.Model.Entities.Personal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class FeierTageEntityTypeConfiguration : IEntityTypeConfiguration<FeierTage>
{
    public void Configure(EntityTypeBuilder<FeierTage> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
