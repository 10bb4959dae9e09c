/*
 * Keys PersonalBewertung by StdSatzId and ties each rating to one Personal through PersNr, which
 * fills that person's Bewertungen collection.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class PersonalBewertungEntityTypeConfiguration : IEntityTypeConfiguration<PersonalBewertung>
{
    public void Configure(EntityTypeBuilder<PersonalBewertung> builder)
    {
        builder.HasKey(e => e.StdSatzId);

        builder.HasOne(d => d.Personal).WithMany(p => p.Bewertungen).HasForeignKey(d => d.PersNr);
    }
}
