/*
 * Maps WartungMessdaten to the WartungsMessdaten table with Id as its key.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Alvedor.Api.Model.Entities.Wartungswesen;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    internal class WartungMessdatenEntityTypeConfiguration : IEntityTypeConfiguration<WartungMessdaten>
    {
        public void Configure(EntityTypeBuilder<WartungMessdaten> builder)
        {
            builder.ToTable("WartungsMessdaten");
            builder.HasKey(a => a.Id);
            // AnlagenNummer is stored in FkAnlagenNr, as in WartungLogbuch and WartungVertraege,
            // but no relationship is configured for it here.
            builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");
        }
    }
}
