/*
 * Maps WartungGruppenanlage to table WartungsGruppenanlagen, applying the physical Anlage mapping
 * from the base class first.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class GruppenanlageEntityTypeConfiguration : PhysicalAnlageBaseEntityTypeConfiguration<WartungGruppenanlage>, IEntityTypeConfiguration<WartungGruppenanlage>
{
    public override void Configure(EntityTypeBuilder<WartungGruppenanlage> builder)
    {
        base.Configure(builder);

        builder.ToTable("WartungsGruppenanlagen");

        // RahmenanlageNr, stored in fkRahmenanlage, is the key that
        // RahmenanlageEntityTypeConfiguration uses for its Gruppenanlagen collection.
        builder.Property(e => e.RahmenanlageNr).HasColumnName("fkRahmenanlage");
        // Each WartungAnlagen entry points back by GruppenanlageNr, with no inverse navigation
        // set.
        builder
            .HasMany(ga => ga.WartungAnlagen)
            .WithOne()
            .HasForeignKey(ga => ga.GruppenanlageNr);
    }
}
