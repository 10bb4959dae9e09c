/*
 * Links each WartungSonderpreiseRahmenanlage row through AnlagenNr to one Anlage, whose
 * Sonderpreise collection then lists it.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungSonderpreiseRahmenanlageEntityTypeConfiguration : IEntityTypeConfiguration<WartungSonderpreiseRahmenanlage>
    {
        public void Configure(EntityTypeBuilder<WartungSonderpreiseRahmenanlage> builder)
        {
            // This relationship applies only to rows whose Anlagenart is Rahmen, the value mapped
            // to this subtype in WartungSonderpreiseEntityTypeConfiguration.
            builder.HasOne(d => d.Anlage).WithMany(p => p.Sonderpreise).HasForeignKey(d => d.AnlagenNr);
        }
    }
}
