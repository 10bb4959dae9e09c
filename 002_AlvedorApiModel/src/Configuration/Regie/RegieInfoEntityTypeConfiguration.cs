/*
 * Sets RegieInfoId as the primary key of RegieInfo; no columns or relationships are configured for
 * the type here.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieInfoEntityTypeConfiguration : IEntityTypeConfiguration<RegieInfo>
    {
        public void Configure(EntityTypeBuilder<RegieInfo> builder)
        {
            builder.HasKey(e => e.RegieInfoId);
        }
    }
}
