/*
 * Connects each WartungVertaegeAnlage contract to its WartungAnlage through AnlagenNummer.
 * Vertraege is named as the inverse collection, so plant and contracts can be navigated both ways.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    internal class WartungVertaegeAnlageEntityTypeConfiguration : IEntityTypeConfiguration<WartungVertaegeAnlage>
    {
        public void Configure(EntityTypeBuilder<WartungVertaegeAnlage> builder)
        {
            builder.HasOne(d => d.Anlage)
                .WithMany(p => p.Vertraege)
                .HasForeignKey(d => d.AnlagenNummer);
        }
    }
}
