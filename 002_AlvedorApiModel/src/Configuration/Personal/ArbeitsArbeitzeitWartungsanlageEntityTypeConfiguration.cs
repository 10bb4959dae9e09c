/*
 * Links each ArbeitszeitWartungsanlage working-time row to one WartAnlagen record. ProjektNr is
 * the foreign key, so it holds a plant key here. WartAnlagen gets no collection back to these
 * rows.
 */
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Personal
{
    internal class ArbeitsArbeitzeitWartungsanlageEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitWartungsanlage>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitWartungsanlage> builder)
        {
            builder.HasOne(d => d.WartungsAnlage)
                .WithMany()
                .HasForeignKey(d => d.ProjektNr);
        }
    }
}
