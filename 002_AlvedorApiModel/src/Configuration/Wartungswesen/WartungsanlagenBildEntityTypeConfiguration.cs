/*
 * Maps pictures of a single WartungAnlage to table WartungsAnlagenBilder, on top of the shared Id
 * and fkAnlage mapping.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungsanlagenBildEntityTypeConfiguration : AnlagenBildEntityTypeConfiguration<WartungAnlagenBild>, IEntityTypeConfiguration<WartungAnlagenBild>
{
    public override void Configure(EntityTypeBuilder<WartungAnlagenBild> builder)
    {
        base.Configure(builder);

        builder.ToTable("WartungsAnlagenBilder");

        // Here KeyAnlage points at WartungAnlage and fills its Bilder collection, the same column
        // pattern that Gruppenanlage pictures use in their own table.
        builder
            .HasOne(d => d.WartungAnlage)
            .WithMany(p => p.Bilder)
            .HasForeignKey(b => b.KeyAnlage);
    }
}
