/*
 * Maps AufmassMassenAufnahme with key MassenId and links each row to one Projekt via ProjektNr,
 * listed in Projekt.AufmassMassenAufnahmen.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassMassenAufnahmeEntityTypeConfiguration : IEntityTypeConfiguration<AufmassMassenAufnahme>
    {
        public void Configure(EntityTypeBuilder<AufmassMassenAufnahme> builder)
        {
            builder.HasKey(e => e.MassenId);
            // These two ids only get Fk-prefixed column names here; unlike AufmassPosition, this
            // class sets no relationship for them.
            builder.Property(e => e.AufmassErlaeuterungId).HasColumnName("FkAufmassErlaeuterungId");
            builder.Property(e => e.AufmassZeilenTextId).HasColumnName("FkAufmassZeilenTextId");
            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.AufmassMassenAufnahmen)
                .HasForeignKey(d => d.ProjektNr);
        }
    }
}
