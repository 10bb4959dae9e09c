/*
 * Maps Lieferung keyed by LieferKey, which EF Core would not infer. UpsizeTs is read from and
 * written to the upsize_ts column.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

internal class LieferungEntityTypeConfiguration : IEntityTypeConfiguration<Lieferung>
{
    public void Configure(EntityTypeBuilder<Lieferung> builder)
    {
        builder.HasKey(e => e.LieferKey);
        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
    }
}
