/*
 * Maps ArtVerzeichnisStruktur as a tree of directory nodes keyed by IdVz. Each node has its detail
 * rows and a parent-children self-reference on the same table.
 */
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Artikelverzeichnis;

internal class ArtVerzeichnisStrukturEntityTypeConfiguration : IEntityTypeConfiguration<ArtVerzeichnisStruktur>
{
    public void Configure(EntityTypeBuilder<ArtVerzeichnisStruktur> builder)
    {
        builder.HasKey(e => e.IdVz);
        builder.HasMany(e => e.VerzeichnisDetails)
            .WithOne()
            .HasForeignKey(p => p.VerzeichnisId);

        // IsRequired(false) makes ParentId optional, so a root node stores no parent. Children is
        // the inverse of Parent.
        builder.HasOne(e => e.Parent)
            .WithMany(d => d.Children)
            .HasForeignKey(e => e.ParentId)
            .IsRequired(false);
    }
}
