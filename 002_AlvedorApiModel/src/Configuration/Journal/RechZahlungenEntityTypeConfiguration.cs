/*
 * Maps RechZahlungen with Id as key and links each row to one Rechnung through RechNr, matching
 * the RechNr primary key set in the Rechnung mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class RechZahlungenEntityTypeConfiguration : IEntityTypeConfiguration<RechZahlungen>
{
    public void Configure(EntityTypeBuilder<RechZahlungen> builder)
    {
        builder.HasKey(e => e.Id);

        builder.HasOne<Rechnung>(d => d.Rechnung)
            .WithMany(p => p.Zahlungen)
            .HasForeignKey(d => d.RechNr);
    }
}
