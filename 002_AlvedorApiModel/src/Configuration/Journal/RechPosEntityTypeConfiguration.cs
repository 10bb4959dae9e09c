/*
 * Maps RechPos with VorgangsKey as primary key, the same key property name AngPos uses, and stores
 * UpsizeTs under its own column name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class RechPosEntityTypeConfiguration : IEntityTypeConfiguration<RechPos>
{
    public void Configure(EntityTypeBuilder<RechPos> builder)
    {
        builder.HasKey(e => e.VorgangsKey);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'
    }
}
