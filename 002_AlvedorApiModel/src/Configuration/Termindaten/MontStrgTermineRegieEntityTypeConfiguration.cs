/*
 * Links appointments of the Regie subtype to their Regie record through TypNr, with Regie.Termine
 * as the inverse collection. This is the same column the Projekt subtype uses.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTermineRegieEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTermineRegie>
    {
        public void Configure(EntityTypeBuilder<MontStrgTermineRegie> builder)
        {
            builder.HasOne<Entities.Regie.Regie>(d => d.Regie)
                .WithMany(p => p.Termine)
                .HasForeignKey(d => d.TypNr);
        }
    }
}
