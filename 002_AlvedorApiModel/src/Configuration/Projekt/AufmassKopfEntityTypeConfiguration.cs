/*
 * Maps AufmassKopf with key AufmassKopfId and links each row to one Projekt through ProjektNr;
 * Projekt.AufmassKoepfe collects them.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassKopfEntityTypeConfiguration : IEntityTypeConfiguration<AufmassKopf>
    {
        public void Configure(EntityTypeBuilder<AufmassKopf> builder)
        {
            builder.HasKey(e => e.AufmassKopfId);
            // No column name is set for ProjektNr here, so the relationship uses the property as
            // it is mapped.
            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.AufmassKoepfe)
                .HasForeignKey(d => d.ProjektNr);
        }
    }
}
