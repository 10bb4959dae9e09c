/*
 * Maps WartMessdaten with MDatenKey as primary key and binds UpsizeTs to the column upsize_ts
 * rather than the property name.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartMessdatenEntityTypeConfiguration : IEntityTypeConfiguration<WartMessdaten>
{
    public void Configure(EntityTypeBuilder<WartMessdaten> builder)
    {
        builder.HasKey(e => e.MDatenKey);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
