/*
 * Maps WartAnlagen for EF Core with AnlagenNr as key. Seven references point to AdrAdressen, one
 * for each address role, and each uses its own foreign key property. A further reference goes to
 * Abteilung, and the entity has a collection of WartAuftraege linked back through AnlagenNr.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAnlagenEntityTypeConfiguration : IEntityTypeConfiguration<WartAnlagen>
{
    public void Configure(EntityTypeBuilder<WartAnlagen> builder)
    {
        builder.HasKey(e => e.AnlagenNr);

        // Seven relationships target AdrAdressen, so each names its own foreign key. WithMany()
        // without an argument adds no back-navigation on AdrAdressen.
        builder.HasOne<AdrAdressen>(e => e.AnlagenAdresse)
           .WithMany()
           .HasForeignKey(p => p.AnlagenAdr);

        builder.HasOne<AdrAdressen>(e => e.EigentuemerAdresse)
           .WithMany()
           .HasForeignKey(p => p.EigentuemerAdr);

        builder.HasOne<AdrAdressen>(e => e.MieterAdresse)
           .WithMany()
           .HasForeignKey(p => p.MieterAdr);

        builder.HasOne<AdrAdressen>(e => e.HausverwalterAdresse)
           .WithMany()
           .HasForeignKey(p => p.HausverwalterAdr);

        builder.HasOne<AdrAdressen>(e => e.HausmeisterAdresse)
           .WithMany()
           .HasForeignKey(p => p.HausmeisterAdr);

        builder.HasOne<AdrAdressen>(e => e.PaechterAdresse)
           .WithMany()
           .HasForeignKey(p => p.PaechterAdr);

        builder.HasOne<AdrAdressen>(e => e.RechnungsAdresse)
           .WithMany()
           .HasForeignKey(p => p.RechnungsAdr);

        // WartAuftraegeEntityTypeConfiguration declares this same relationship from the order side
        // with the same navigations and key, and both declarations must stay in agreement.
        builder.HasMany<WartAuftraege>(a => a.WartAuftraege)
            .WithOne(a => a.Anlage)
            .HasForeignKey(a => a.AnlagenNr);

        builder.HasOne(e => e.Abteilung)
            .WithMany()
            .HasForeignKey(p => p.AbteilungsNr);

    }
}
