/*
 * Maps WflowArtGruppen for Entity Framework Core as a link row between one Art and one Gruppe,
 * keyed by its own ArtGruppenId, so the key alone does not stop the same pair from being stored
 * twice.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowArtGruppenEntityTypeConfiguration : IEntityTypeConfiguration<WflowArtGruppen>
{
    public void Configure(EntityTypeBuilder<WflowArtGruppen> builder)
    {
        builder.HasKey( e => e.ArtGruppenId );

        builder.HasOne(d => d.Art)
        .WithMany(p => p.Gruppen)
        .HasForeignKey(d => d.ArtId);

        builder.HasOne(d => d.Gruppe)
        .WithMany(p => p.ArtGruppen)
        .HasForeignKey(d => d.GruppenId);
    }
}
