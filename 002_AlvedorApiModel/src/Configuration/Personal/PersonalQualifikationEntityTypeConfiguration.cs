/*
 * Keys PersonalQualifikation by Id and links each qualification to one Personal through
 * PersonalNr, which makes it part of that person's Qualifikationen collection.
 */
using Alvedor.Api.Model.Entities.Personal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class PersonalQualifikationEntityTypeConfiguration : IEntityTypeConfiguration<PersonalQualifikation>
{
    public void Configure(EntityTypeBuilder<PersonalQualifikation> builder)
    {
        builder.HasKey(e => e.Id);

        builder.HasOne(d => d.Personal).WithMany(p => p.Qualifikationen).HasForeignKey(d => d.PersonalNr);
    }
}
