/*
 * Keys PersonalJahreswerte by Id and ties each row to a Personal through PersonalNr, read from the
 * PersonalNummer column, so the rows appear in that person's Jahreswerte collection.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class PersonalJahreswerteEntityTypeConfiguration : IEntityTypeConfiguration<PersonalJahreswerte>
{
    public void Configure(EntityTypeBuilder<PersonalJahreswerte> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(p => p.PersonalNr).HasColumnName("PersonalNummer");

        builder.HasOne(d => d.Personal).WithMany(p => p.Jahreswerte).HasForeignKey(d => d.PersonalNr);
    }
}
