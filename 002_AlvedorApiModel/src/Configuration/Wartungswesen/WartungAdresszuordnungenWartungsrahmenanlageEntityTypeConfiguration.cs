/*
 * Maps the many-to-one link from WartungAdresszuordnungenRahmenanlage rows to their Anlage, with
 * AnlagenNr as the foreign key.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungAdresszuordnungenRahmenanlageEntityTypeConfiguration : IEntityTypeConfiguration<WartungAdresszuordnungenRahmenanlage>
{
    public void Configure(EntityTypeBuilder<WartungAdresszuordnungenRahmenanlage> builder)
    {
        // Both ends are named, so loading Anlage.Adresszuordnungen and following a row's Anlage
        // use the same AnlagenNr value.
        builder.HasOne(d => d.Anlage)
        .WithMany(p => p.Adresszuordnungen)
        .HasForeignKey(d => d.AnlagenNr);
    }
}
