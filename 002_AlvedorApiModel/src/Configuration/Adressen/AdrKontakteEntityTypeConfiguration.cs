/*
 * Maps contacts keyed by KontaktId, each tied to an address through AdrNrGes and listed in that
 * address's Kontakte collection.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrKontakteEntityTypeConfiguration : IEntityTypeConfiguration<AdrKontakte>
{
    public void Configure(EntityTypeBuilder<AdrKontakte> builder)
    {
        builder.HasKey(e => e.KontaktId);
        builder.HasOne(d => d.Adresse).WithMany(p => p.Kontakte).HasForeignKey(d => d.AdrNrGes);
        // AnsprechpartnerId is stored as "int"; it is the foreign key the contact-person
        // configuration uses for its Kontakte.
        builder.Property(k => k.AnsprechpartnerId).HasColumnType("int");
    }
}
