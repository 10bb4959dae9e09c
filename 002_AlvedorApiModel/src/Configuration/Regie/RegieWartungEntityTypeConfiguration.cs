/*
 * Adds the RegieWartung part of the RegieBase hierarchy: EbeneId is stored as FkEbeneId in the
 * Regie table the hierarchy shares.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieWartungEntityTypeConfiguration : IEntityTypeConfiguration<RegieWartung>
    {
        public void Configure(EntityTypeBuilder<RegieWartung> builder)
        {

            builder.Property(e => e.EbeneId).HasColumnName("FkEbeneId");
        }
    }
}
