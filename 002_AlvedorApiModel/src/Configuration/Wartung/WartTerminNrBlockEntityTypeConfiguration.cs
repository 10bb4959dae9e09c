/*
 * Maps the WartTerminNrBlock entity for Entity Framework Core, keying it on NrBlockKey and binding
 * the UpsizeTs property to the lowercase column upsize_ts.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartTerminNrBlockEntityTypeConfiguration : IEntityTypeConfiguration<WartTerminNrBlock>
{
    public void Configure(EntityTypeBuilder<WartTerminNrBlock> builder)
    {
        builder.HasKey(e => e.NrBlockKey);

        builder
            .Property(e => e.UpsizeTs)
            .HasColumnName("upsize_ts");
    }
}
