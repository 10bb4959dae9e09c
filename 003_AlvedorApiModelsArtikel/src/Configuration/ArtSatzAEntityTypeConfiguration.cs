/*
 * Maps ArtSatzA to table ARTSATZA, keyed by Schluessel.
 */
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Models.Artikel.Configuration;

internal class ArtSatzAEntityTypeConfiguration : IEntityTypeConfiguration<ArtSatzA>
{
    public void Configure(EntityTypeBuilder<ArtSatzA> builder)
    {
        builder.HasKey(e => e.Schluessel);

        builder.ToTable("ARTSATZA");

        // One-to-one with ArtSatzB where ArtSatzA is the dependent: its key is also the foreign
        // key, so each row needs an ArtSatzB row with the same Schluessel.
        builder.HasOne(a => a.ArtSatzB)
            .WithOne(b => b.ArtSatzA)
            .HasForeignKey<ArtSatzA>(e => e.Schluessel);

        builder.Property(e => e.IxeanNr)
            .HasColumnName("Ixean_Nr");
    }
}
