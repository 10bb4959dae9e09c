/*
 * Maps MenueGruppen with key Id and attaches each group to one MenueLasche, whose Gruppen
 * collection holds its groups.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MenueGruppenEntityTypeConfiguration : IEntityTypeConfiguration<MenueGruppen>
{
    public void Configure(EntityTypeBuilder<MenueGruppen> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.MenueLaschenId)
            .HasColumnName("FkMenueLaschen");

        // The relationship reuses MenueLaschenId, already bound to the column FkMenueLaschen, as
        // its foreign key.
        builder.HasOne(d => d.MenueLasche)
            .WithMany(p => p.Gruppen)
            .HasForeignKey(d => d.MenueLaschenId);
    }
}
