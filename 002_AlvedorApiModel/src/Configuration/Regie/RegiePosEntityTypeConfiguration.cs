/*
 * Maps RegiePos with key Id and stores UpsizeTs in the column upsize_ts; no relationship is
 * configured in this class.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegiePosEntityTypeConfiguration : IEntityTypeConfiguration<RegiePos>
    {
        public void Configure(EntityTypeBuilder<RegiePos> builder)
        {
            builder.HasKey(e => e.Id);
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
