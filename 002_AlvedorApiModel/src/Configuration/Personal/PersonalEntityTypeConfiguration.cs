/*
 * Keys Personal by PersonalNr and attaches three one-way references: a regular working time, an
 * address and a department. The first and last are stored under column names that differ from
 * their property names.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class PersonalEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Personal.Personal>
{
    public void Configure(EntityTypeBuilder<Entities.Personal.Personal> builder)
    {
        builder.HasKey(e => e.PersonalNr);

        // Without these names, EF Core conventions would look for columns called
        // RegelarbeitszeitId and AbtNr.
        builder.Property(e => e.RegelarbeitszeitId).HasColumnName("FkRegelarbeitszeit");
        builder.Property(e => e.AbtNr).HasColumnName("Abteilung");

        builder.HasOne(e => e.RegelArbeitszeit).WithMany().HasForeignKey(e => e.RegelarbeitszeitId);
        // AdrKuerzel holds the key value of the referenced Adresse.
        builder.HasOne(e => e.Adresse).WithMany().HasForeignKey(p => p.AdrKuerzel);
        builder.HasOne(e => e.Abteilung).WithMany().HasForeignKey(p => p.AbtNr);
    }
}
