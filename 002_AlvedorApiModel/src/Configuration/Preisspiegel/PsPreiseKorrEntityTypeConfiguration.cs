/*
 * Configures PsPreiseKorr with Id as its key and links each row to a price through PSPreiseId, and
 * that price lists these rows in its Korrekturen collection.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsPreiseKorrEntityTypeConfiguration : IEntityTypeConfiguration<PsPreiseKorr>
    {
        public void Configure(EntityTypeBuilder<PsPreiseKorr> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Preis)
                .WithMany(p => p.Korrekturen)
                .HasForeignKey(d => d.PSPreiseId);
        }
    }
}
