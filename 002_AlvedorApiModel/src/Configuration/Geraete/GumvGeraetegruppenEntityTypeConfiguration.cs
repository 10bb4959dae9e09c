/*
 * Sets GeraetegruppeId as the key of GumvGeraetegruppen and links it to its Geraete collection as
 * a one-to-many relationship.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class GumvGeraetegruppenEntityTypeConfiguration : IEntityTypeConfiguration<GumvGeraetegruppen>
{
    public void Configure(EntityTypeBuilder<GumvGeraetegruppen> builder)
    {
        builder.HasKey(e => e.GeraetegruppeId);

        // WithOne() takes no argument, so the device side has no navigation back, and its
        // Geraetegruppe property holds the foreign key that points at a GeraetegruppeId.
        builder.HasMany(e => e.Geraete) // Geräteklasse (Lookup-Tabelle)
            .WithOne()                 // Gerät hat keine navigierende Property Geräteklasse
            .HasForeignKey(e => e.Geraetegruppe); // FK im Gerät
    }
}
