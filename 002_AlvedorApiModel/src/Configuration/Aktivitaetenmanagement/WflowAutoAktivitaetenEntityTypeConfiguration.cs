using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowAutoAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowAutoAktivitaeten>
{
    public void Configure(EntityTypeBuilder<WflowAutoAktivitaeten> builder)
    {
        builder.HasKey( e => e.AutoAktivitaetenId );

        // The names cross: property ZuArtId reads column ArtId, while property ArtId reads column
        // Art.
        builder.Property( e => e.ZuArtId ).HasColumnName("ArtId");
        builder.Property( e => e.ArtId ).HasColumnName("Art");

        // Art has no inverse collection, which keeps it apart from the ZuArtId relation.
        builder.HasOne( a => a.Art)
        .WithMany()
        .HasForeignKey(a => a.ArtId); //reference on CHILD side

        builder.Property( e => e.SelektId ).HasColumnName("Selekt");

        builder.HasOne(s => s.Selekt)//navigation property on CHILD side
        .WithMany(a => a.AutoAktivitaeten)//navigation property on PARENT side collection
        .HasForeignKey(a => a.SelektId); //reference on CHILD side
    }
}
