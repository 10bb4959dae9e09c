/*
 * Sets PosKey as the primary key of PosBilder.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class PosBilderEntityTypeConfiguration : IEntityTypeConfiguration<PosBilder>
    {
        public void Configure(EntityTypeBuilder<PosBilder> builder)
        {
            builder.HasKey(e => e.PosKey);

            // UpsizeTs is stored in a column named upsize_ts, so this mapping must match the
            // database column name exactly.
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
