/*
 * Maps PsBieter for Entity Framework Core: Id is the primary key, and each bidder belongs to one
 * Projekt through PSProjektId, which that Projekt exposes as its Bieter collection.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsBieterEntityTypeConfiguration : IEntityTypeConfiguration<PsBieter>
    {
        public void Configure(EntityTypeBuilder<PsBieter> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.Bieter)
                .HasForeignKey(d => d.PSProjektId);
        }
    }
}
