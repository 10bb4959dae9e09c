/*
 * Maps contact persons: keyed by AnsprechpartnerId, each belongs to one address through AdrNrGes
 * and appears in that address's Ansprechpartner collection. The Anrede reference uses the "Anrede"
 * column, and contacts refer to the person by AnsprechpartnerId without a navigation back.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrAnsprechpartnerEntityTypeConfiguration : IEntityTypeConfiguration<AdrAnsprechpartner>
{
    public void Configure(EntityTypeBuilder<AdrAnsprechpartner> builder)
    {
        builder.HasKey(e => e.AnsprechpartnerId);
        builder.HasOne(d => d.Adresse).WithMany(p => p.Ansprechpartner).HasForeignKey(d => d.AdrNrGes);
        builder.Property(d => d.AnredeId).HasColumnName("Anrede");
        builder.HasOne(d => d.Anrede).WithMany().HasForeignKey(p => p.AnredeId);
        builder.HasMany(s => s.Kontakte).WithOne().HasForeignKey(p => p.AnsprechpartnerId);
    }
}
