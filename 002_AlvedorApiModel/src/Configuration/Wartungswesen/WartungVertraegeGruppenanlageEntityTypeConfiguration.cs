/*
 * Links each WartungVertraegeGruppenanlage to one Anlage through AnlagenNummer, which the base
 * mapping stores in FkAnlagenNr.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungVertraegeGruppenanlageEntityTypeConfiguration : IEntityTypeConfiguration<WartungVertraegeGruppenanlage>
    {
        public void Configure(EntityTypeBuilder<WartungVertraegeGruppenanlage> builder)
        {
            // This applies only to rows whose Anlagenart is Gruppe, and the principal lists those
            // rows in its Vertraege collection.
            builder.HasOne(d => d.Anlage).WithMany(p => p.Vertraege).HasForeignKey(d => d.AnlagenNummer);
        }
    }
}
