/*
 * Sets Schluessel as key; with no table configured, EF uses the DbSet name
 * ArtikelToSyncMobilerMonteur as the table name.
 */
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Models.Artikel.Configuration;

internal class ArtikelToSyncMobilerMonteurEntityTypeConfiguration : IEntityTypeConfiguration<ArtikelToSyncMobilerMonteur>
{
    public void Configure(EntityTypeBuilder<ArtikelToSyncMobilerMonteur> builder)
    {
        builder.HasKey(e => e.Schluessel);
    }
}
