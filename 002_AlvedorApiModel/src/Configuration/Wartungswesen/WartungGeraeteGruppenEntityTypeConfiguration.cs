/*
 * Maps WartungGeraeteGruppen to WartungsGeraeteGruppen with Id as the key and gives EbeneId and
 * AnlagenNummer their Fk column names.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungGeraeteGruppenEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraeteGruppen>
{
    public void Configure(EntityTypeBuilder<WartungGeraeteGruppen> builder)
    {
        builder.ToTable("WartungsGeraeteGruppen");
        builder.HasKey(a => a.Id);
        // Links to groups are declared elsewhere, from WartungGeraete and WartungIntervalle, on
        // their own GruppeId properties.
        builder.Property(e => e.EbeneId).HasColumnName("FkEbeneId");
        builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");

    }
}
