/*
 * Maps Kalkulationsdaten with key Id and binds eight properties to underscore-separated column
 * names, in two parallel groups of Proj and Regie values with one Sperre column for each.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class KalkulationsdatenEntityTypeConfiguration : IEntityTypeConfiguration<Kalkulationsdaten>
{
    public void Configure(EntityTypeBuilder<Kalkulationsdaten> builder)
    {
        builder.HasKey(e => e.Id);

        // Without these calls Entity Framework Core would look for columns named exactly like the
        // properties, for example ProjFaktor rather than Proj_Faktor.
        builder.Property(e => e.ProjFaktor)
            .HasColumnName("Proj_Faktor");

        builder.Property(e => e.ProjLohn)
            .HasColumnName("Proj_Lohn");

        builder.Property(e => e.ProjMaterial)
            .HasColumnName("Proj_Material");

        builder.Property(e => e.RegieFaktor)
            .HasColumnName("Regie_Faktor");

        builder.Property(e => e.RegieLohn)
            .HasColumnName("Regie_Lohn");

        builder.Property(e => e.RegieMaterial)
            .HasColumnName("Regie_Material");

        builder.Property(e => e.SperreProjekt)
            .HasColumnName("Sperre_Projekt");

        builder.Property(e => e.SperreRegie)
            .HasColumnName("Sperre_Regie");
    }
}
