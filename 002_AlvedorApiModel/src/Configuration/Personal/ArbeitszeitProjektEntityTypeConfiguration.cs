/*
 * Links each ArbeitszeitProjekt row to its Projekt, with ProjektNr as the foreign key. Because
 * WithMany() has no argument, Projekt gets no collection of working times.
 */
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Personal
{
    internal class ArbeitszeitProjektEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitProjekt>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitProjekt> builder)
        {
            builder.HasOne(d => d.Projekt)
                .WithMany()
                .HasForeignKey(d => d.ProjektNr);
        }
    }
}
