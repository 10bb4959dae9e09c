/*
 * Maps workflow link rows keyed by VerknuepfungsKey, each joining a Child and a Parent stored in
 * columns named "Child" and "Parent".
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowVerknuepfungenEntityTypeConfiguration : IEntityTypeConfiguration<WflowVerknuepfungen>
{
    public void Configure(EntityTypeBuilder<WflowVerknuepfungen> builder)
    {
        builder.HasKey(e => e.VerknuepfungsKey);
        builder.Property(e => e.ChildId).HasColumnName("Child");
        // Each relationship names its own inverse collection, so links where an item is the child
        // and links where it is the parent stay in separate lists with separate foreign keys.
        builder.HasOne(d => d.Child).WithMany(p => p.VerknuepfungenChild).HasForeignKey(d => d.ChildId);
        builder.Property(e => e.ParentId).HasColumnName("Parent");
        builder.HasOne(d => d.Parent).WithMany(p => p.VerknuepfungenParent).HasForeignKey(d => d.ParentId);
    }
}
