/*
 * Keyed by IdVz, this entity holds a collection of Textbausteine and forms a tree by referring to
 * an optional parent of its own type.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class KategorienVerzeichnisStrukturTextbausteineEntityTypeConfiguration : IEntityTypeConfiguration<KategorienVerzeichnisStrukturTextbausteine>
{
    public void Configure(EntityTypeBuilder<KategorienVerzeichnisStrukturTextbausteine> builder)
    {
        builder.HasKey(e => e.IdVz);

        // Textbausteine rows point back through VerzeichnisId with no navigation of their own, and
        // the parent link below is optional, so a null ParentId marks a root node.
        builder.HasMany(e => e.Textbausteine)
            .WithOne()
            .HasForeignKey(p => p.VerzeichnisId);

        // Parent/Children
        builder.HasOne(e => e.Parent)
            .WithMany(e => e.Children)
            .HasForeignKey(e => e.ParentId)
            .IsRequired(false);
    }
}
