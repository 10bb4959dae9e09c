/*
 * Configures BstLagerBuchung with Id as its key; each booking references its Beleg through the
 * ProjektBeleg value, matched against that Beleg's primary key, and appears in its Buchungen.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class BstLagerBuchungEntityTypeConfiguration : IEntityTypeConfiguration<BstLagerBuchung>
    {
        public void Configure(EntityTypeBuilder<BstLagerBuchung> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Beleg)
                .WithMany(p => p.Buchungen)
                .HasForeignKey(d => d.ProjektBeleg);
        }
    }
}
