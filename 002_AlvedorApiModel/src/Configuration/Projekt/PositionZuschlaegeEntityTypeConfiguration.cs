/*
 * Configures a one-to-one link from PositionZuschlaege to Position that joins on PosKey rather
 * than on Position's Id primary key.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class PositionZuschlaegeEntityTypeConfiguration : IEntityTypeConfiguration<PositionZuschlaege>
    {
        public void Configure(EntityTypeBuilder<PositionZuschlaege> builder)
        {
            // HasPrincipalKey turns PosKey into an alternate key on Position, so every Position
            // row needs a unique, non-null PosKey for this link to hold.
            builder.HasOne(d => d.Position)
                .WithOne(p => p.Zuschlag)
                .HasPrincipalKey<Position>(p => p.PosKey)
                .HasForeignKey<PositionZuschlaege>(d => d.PosKey);
        }
    }
}
