/*
 * Maps MonteurGruppeGeraete with key Id and renames its two reference properties to Fk-prefixed
 * columns.
 */
using Alvedor.Api.Model.Entities.Geraete;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Geraete;

internal class MonteurGruppeGeraeteEntityTypeConfiguration : IEntityTypeConfiguration<MonteurGruppeGeraete>
{
    public void Configure(EntityTypeBuilder<MonteurGruppeGeraete> builder)
    {
        builder.HasKey(e => e.Id);

        // Only column names are set, and no relationship to a group or device entity is configured
        // in this mapping.
        builder.Property(e => e.MonteurGruppeId)
            .HasColumnName("FkIdMonteurGruppe");

        builder.Property(e => e.GeraetenummerGuMV)
            .HasColumnName("FkGeraetenummerGuMV");

    }
}
