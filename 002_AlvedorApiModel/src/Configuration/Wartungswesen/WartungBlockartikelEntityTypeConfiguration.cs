/*
 * Maps WartungBlockartikel to the WartungsBlockartikel table, keyed by Id.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungBlockartikelEntityTypeConfiguration : IEntityTypeConfiguration<WartungBlockartikel>
{
    public void Configure(EntityTypeBuilder<WartungBlockartikel> builder)
    {
        builder.ToTable("WartungsBlockartikel");
        builder.HasKey(a => a.Id);
        // WartungIntervalleEntityTypeConfiguration uses this IntervallId property as the foreign
        // key of its Blockartikel collection.
        builder.Property(e => e.IntervallId).HasColumnName("FkIntervallId");
    }
}
