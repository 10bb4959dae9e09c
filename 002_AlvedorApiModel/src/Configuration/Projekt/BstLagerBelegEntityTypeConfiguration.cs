/*
 * Configures BstLagerBeleg keyed by ProjektBeleg rather than an Id, and assigns each record to a
 * Projekt through ProjNr, which the project exposes as LagerBelege.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class BstLagerBelegEntityTypeConfiguration : IEntityTypeConfiguration<BstLagerBeleg>
    {
        public void Configure(EntityTypeBuilder<BstLagerBeleg> builder)
        {
            builder.HasKey(e => e.ProjektBeleg);

            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.LagerBelege)
                .HasForeignKey(d => d.ProjNr);
        }
    }
}
