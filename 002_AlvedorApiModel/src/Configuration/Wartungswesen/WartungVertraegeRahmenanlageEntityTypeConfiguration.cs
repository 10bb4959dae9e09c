/*
 * Links each WartungVertraegeRahmenanlage to one Anlage through AnlagenNummer, which the base
 * mapping stores in FkAnlagenNr.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungVertraegeRahmenanlageEntityTypeConfiguration : IEntityTypeConfiguration<WartungVertraegeRahmenanlage>
    {
        public void Configure(EntityTypeBuilder<WartungVertraegeRahmenanlage> builder)
        {
            // This applies only to rows whose Anlagenart is Rahmen, and the principal lists those
            // rows in its Vertraege collection.
            builder.HasOne(d => d.Anlage).WithMany(p => p.Vertraege).HasForeignKey(d => d.AnlagenNummer);
        }
    }
}
