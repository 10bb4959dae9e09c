/*
 * Maps the link rows between activities and wage types. Each row has its own Id key and points to
 * one Taetigkeit, appearing in its TaetigkeitenLohnarten collection. It also points to one
 * LohnArten, which has no back-collection; both foreign keys are stored in columns prefixed with
 * fk.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class TaetigkeitenLohnArtenEntityTypeConfiguration : IEntityTypeConfiguration<TaetigkeitenLohnarten>
{
    public void Configure(EntityTypeBuilder<TaetigkeitenLohnarten> builder)
    {
        builder.HasKey(e => e.Id);
        builder.Property(e => e.TaetigkeitId).HasColumnName("fkTaetigkeit");
        builder.Property(e => e.LohnartId).HasColumnName("fkLohnart");

        builder.HasOne(d => d.Taetigkeit).WithMany(p => p.TaetigkeitenLohnarten).HasForeignKey(d => d.TaetigkeitId);
        builder.HasOne(d => d.LohnArt).WithMany().HasForeignKey(d => d.LohnartId);
    }
}
