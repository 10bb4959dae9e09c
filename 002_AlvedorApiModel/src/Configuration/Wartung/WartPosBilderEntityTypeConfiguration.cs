/*
 * Maps WartPosBilder with PosKey as primary key and binds UpsizeTs to the column upsize_ts rather
 * than the property name.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartPosBilderEntityTypeConfiguration : IEntityTypeConfiguration<WartPosBilder>
{
    public void Configure(EntityTypeBuilder<WartPosBilder> builder)
    {
        builder.HasKey(e => e.PosKey);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
