/*
 * Configures Position with Id as its primary key and maps UpsizeTs onto the upsize_ts column.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class PositionEntityTypeConfiguration : IEntityTypeConfiguration<Position>
    {
        public void Configure(EntityTypeBuilder<Position> builder)
        {
            // PositionZuschlaege joins on PosKey instead of this key, which makes PosKey an
            // alternate key of Position.
            builder.HasKey(e => e.Id);

            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
