/*
 * Links each appointment discriminated as Projekt to its Projekt through TypNr and fills the
 * Projekt.Termine collection. TypNr holds a project key only for rows of this subtype.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTermineProjektEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTermineProjekt>
    {
        public void Configure(EntityTypeBuilder<MontStrgTermineProjekt> builder)
        {
            builder.HasOne<Entities.Projekt.Projekt>(d => d.Projekt)
                .WithMany(p => p.Termine)
                .HasForeignKey(d => d.TypNr);
        }
    }
}
