/*
 * Configures PsPreise with Id as its key; each price row belongs to one Bieter through PSBieterId,
 * and that Bieter reaches its rows through its Preise collection.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsPreiseEntityTypeConfiguration : IEntityTypeConfiguration<PsPreise>
    {
        public void Configure(EntityTypeBuilder<PsPreise> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Bieter)
                .WithMany(p => p.Preise)
                .HasForeignKey(d => d.PSBieterId);
        }
    }
}
