/*
 * Maps MenueLaschen with key Id and links each row to one MenueVorlage, whose Laschen collection
 * lists it.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MenueLaschenEntityTypeConfiguration : IEntityTypeConfiguration<MenueLaschen>
{
    public void Configure(EntityTypeBuilder<MenueLaschen> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.MenueVorlagenId)
            .HasColumnName("FkMenueVorlagen");

        // Because MenueVorlagenId is renamed above, the foreign key of this relationship is stored
        // in FkMenueVorlagen.
        builder.HasOne(d => d.MenueVorlage)
            .WithMany(p => p.Laschen)
            .HasForeignKey(d => d.MenueVorlagenId);
    }
}
