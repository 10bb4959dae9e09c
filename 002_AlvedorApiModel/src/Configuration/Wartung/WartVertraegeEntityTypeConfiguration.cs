/*
 * Maps WartVertraege with AnlagenNr as both primary key and foreign key to WartAnlage, so there
 * can be at most one row per AnlagenNr.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartVertraegeEntityTypeConfiguration : IEntityTypeConfiguration<WartVertraege>
{
    public void Configure(EntityTypeBuilder<WartVertraege> builder)
    {
        builder.HasKey(e => e.AnlagenNr);

        builder
            .HasOne(e => e.WartAnlage)
            .WithMany()
            .HasForeignKey(p => p.AnlagenNr);
    }
}
