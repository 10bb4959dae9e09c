/*
 * Maps RebBemerkung for Entity Framework Core, with BemerkungId as the primary key and two
 * properties bound to column names that differ from the property names.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

internal class RebBemerkungEntityTypeConfiguration : IEntityTypeConfiguration<RebBemerkung>
{
    public void Configure(EntityTypeBuilder<RebBemerkung> builder)
    {
        builder.HasKey(e => e.BemerkungId);

        builder.Property(e => e.BemerkungId)
            .HasColumnName("PkBemerkung");

        // EingangsrechnungsbuchId is only renamed here; no relationship is declared in this
        // configuration.
        builder.Property(e => e.EingangsrechnungsbuchId)
            .HasColumnName("FkER");
    }
}
