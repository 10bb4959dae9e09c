/*
 * Configures PsPositionen with Id as its key and links each position to one Projekt through
 * PSProjektId; the Projekt's Positionen collection is the inverse navigation of this relationship.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsPositionenEntityTypeConfiguration : IEntityTypeConfiguration<PsPositionen>
    {
        public void Configure(EntityTypeBuilder<PsPositionen> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.Positionen)
                .HasForeignKey(d => d.PSProjektId);
        }
    }
}
