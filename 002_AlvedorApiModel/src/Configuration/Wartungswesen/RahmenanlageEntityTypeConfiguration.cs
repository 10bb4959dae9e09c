/*
 * Maps WartungRahmenanlage to table WartungsRahmenanlagen using only the shared Anlage base
 * mapping, not the physical one.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class RahmenanlageEntityTypeConfiguration : AnlagenBaseEntityTypeConfiguration<WartungRahmenanlage>, IEntityTypeConfiguration<WartungRahmenanlage>
{
    public override void Configure(EntityTypeBuilder<WartungRahmenanlage> builder)
    {
        base.Configure(builder);

        builder.ToTable("WartungsRahmenanlagen");

        // Gruppenanlagen link back by RahmenanlageNr, the property that
        // GruppenanlageEntityTypeConfiguration stores in fkRahmenanlage.
        builder
            .HasMany(ra => ra.Gruppenanlagen)
            .WithOne()
            .HasForeignKey(ga => ga.RahmenanlageNr);
    }
}
