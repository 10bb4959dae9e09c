/*
 * Maps MenueProgramme with key Id, renames three properties to their database columns and links
 * each row to a MenueGruppe, whose Programme collection lists it.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MenueProgrammeEntityTypeConfiguration : IEntityTypeConfiguration<MenueProgramme>
{
    public void Configure(EntityTypeBuilder<MenueProgramme> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.MenueGruppenId)
            .HasColumnName("FkMenueGruppen");

        // MenueProgrammeExtId only gets a column name, and no relationship to MenueProgrammeExt is
        // declared here.
        builder.Property(e => e.MenueProgrammeExtId)
            .HasColumnName("FkMenueProgrammeEXT");

        // The column name contains an umlaut, so it differs from the ASCII property name Menue.
        builder.Property(e => e.Menue)
            .HasColumnName("Menü");

        builder.HasOne(d => d.MenueGruppe)
            .WithMany(p => p.Programme)
            .HasForeignKey(d => d.MenueGruppenId);
    }
}
