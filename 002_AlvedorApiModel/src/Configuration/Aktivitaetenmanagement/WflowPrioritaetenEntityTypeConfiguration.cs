/*
 * Maps WflowPrioritaeten for Entity Framework Core with PrioritaetenId as the key, storing Icon
 * through PrioritaetIconConverter so the property's type is translated to and from a column value.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowPrioritaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowPrioritaeten>
{
    public void Configure(EntityTypeBuilder<WflowPrioritaeten> builder)
    {
        builder.HasKey( e => e.PrioritaetenId );
        //entities with custom types
        builder.Property(e => e.Icon).HasConversion(new PrioritaetIconConverter());
    }
}
