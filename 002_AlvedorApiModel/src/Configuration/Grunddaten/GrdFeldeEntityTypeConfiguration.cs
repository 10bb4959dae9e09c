/*
 * Sets Id as the key of GrdFelde and maps UpsizeTs to the lower-case column upsize_ts, because by
 * convention the property name would be used as the column name.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class GrdFeldeEntityTypeConfiguration : IEntityTypeConfiguration<GrdFelde>
{
    public void Configure(EntityTypeBuilder<GrdFelde> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.UpsizeTs)
            .HasColumnName("upsize_ts");
    }
}
