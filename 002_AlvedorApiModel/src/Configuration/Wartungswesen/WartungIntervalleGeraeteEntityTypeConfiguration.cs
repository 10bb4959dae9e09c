/*
 * Maps WartungIntervalleGeraete, whose rows link an interval to a device, to the
 * WartungsIntervalleGeraete table with Id as the key.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungIntervalleGeraeteEntityTypeConfiguration : IEntityTypeConfiguration<WartungIntervalleGeraete>
{
    public void Configure(EntityTypeBuilder<WartungIntervalleGeraete> builder)
    {
        builder.HasKey(a => a.Id);
        builder.ToTable("WartungsIntervalleGeraete");
        // IntervallId is the foreign key behind WartungIntervalle.IntervalleGeraete, and GeraeteId
        // ties each row to one device through the Geraet navigation below.
        builder.Property(e => e.IntervallId).HasColumnName("FkIntervallId");
        builder.Property(e => e.GeraeteId).HasColumnName("FkGeraeteId");
        builder.HasOne(e => e.Geraet).WithMany().HasForeignKey(d => d.GeraeteId);
    }
}
