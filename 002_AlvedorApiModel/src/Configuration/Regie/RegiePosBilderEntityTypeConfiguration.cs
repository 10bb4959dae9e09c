/*
 * Maps RegiePosBilder with PosKey as primary key, so each PosKey value identifies at most one row,
 * and stores UpsizeTs in upsize_ts.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegiePosBilderEntityTypeConfiguration : IEntityTypeConfiguration<RegiePosBilder>
    {
        public void Configure(EntityTypeBuilder<RegiePosBilder> builder)
        {
            builder.HasKey(e => e.PosKey);
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
