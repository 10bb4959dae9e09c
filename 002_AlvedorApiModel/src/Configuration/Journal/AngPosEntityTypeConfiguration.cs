/*
 * Maps AngPos with VorgangsKey as primary key; no relationships are configured, and only UpsizeTs
 * gets an explicit column name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class AngPosEntityTypeConfiguration : IEntityTypeConfiguration<AngPos>
{
    public void Configure(EntityTypeBuilder<AngPos> builder)
    {
        builder.HasKey(e => e.VorgangsKey);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'
    }
}
