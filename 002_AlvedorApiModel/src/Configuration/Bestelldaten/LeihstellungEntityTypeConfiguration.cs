/*
 * Maps Leihstellung keyed by LeihKey, which must be named explicitly because it does not match the
 * Id convention.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

internal class LeihstellungEntityTypeConfiguration : IEntityTypeConfiguration<Leihstellung>
{
    public void Configure(EntityTypeBuilder<Leihstellung> builder)
    {
        builder.HasKey(e => e.LeihKey);
        // Maps UpsizeTs to upsize_ts, a name the convention would not produce.
        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
    }
}
