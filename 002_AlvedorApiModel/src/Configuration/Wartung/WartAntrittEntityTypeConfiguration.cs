/*
 * Maps WartAntritt with Kennziffer as key and binds UpsizeTs to the column upsize_ts, a name EF
 * Core would not derive from the property.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAntrittEntityTypeConfiguration : IEntityTypeConfiguration<WartAntritt>
{
    public void Configure(EntityTypeBuilder<WartAntritt> builder)
    {
        builder.HasKey(e => e.Kennziffer);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
