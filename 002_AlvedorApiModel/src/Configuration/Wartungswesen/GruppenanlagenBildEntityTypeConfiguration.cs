/*
 * Maps Gruppenanlage pictures to table WartungsGruppenanlagenBilder, after the shared Id and
 * fkAnlage setup from AnlagenBildEntityTypeConfiguration.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class GruppenanlagenBildEntityTypeConfiguration : AnlagenBildEntityTypeConfiguration<WartungGruppenanlagenBild>, IEntityTypeConfiguration<WartungGruppenanlagenBild>
{
    public override void Configure(EntityTypeBuilder<WartungGruppenanlagenBild> builder)
    {
        base.Configure(builder);

        builder.ToTable("WartungsGruppenanlagenBilder");

        // KeyAnlage, in column fkAnlage, becomes the foreign key that fills
        // WartungGruppenanlage.Bilder.
        builder
            .HasOne(d => d.WartungGruppenanlage)
            .WithMany(p => p.Bilder)
            .HasForeignKey(b => b.KeyAnlage);
    }
}
