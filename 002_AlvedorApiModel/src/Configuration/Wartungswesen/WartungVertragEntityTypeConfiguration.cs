/*
 * Maps WartungVertraege and its three subtypes into the single WartungsVertraege table. Id is the
 * key, and the Anlagenart column decides which type each row loads as.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Alvedor.Api.Model.Entities.Wartungswesen;
    using Alvedor.Api.Model.Values.Wartungswesen;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    internal class WartungVertragEntityTypeConfiguration : IEntityTypeConfiguration<WartungVertraege>
    {
        public void Configure(EntityTypeBuilder<WartungVertraege> builder)
        {
            builder.ToTable("WartungsVertraege");
            builder.HasKey(a => a.Id);
            // All three subtype configurations use AnlagenNummer as their foreign key, so they all
            // read and write this one FkAnlagenNr column.
            builder.Property(a => a.AnlagenNummer).HasColumnName("FkAnlagenNr");
            // Undefiniert maps to the base type itself, so rows with that value load as plain
            // WartungVertraege and not as a subtype.
            builder.HasDiscriminator<Anlagenart>("Anlagenart")
                .HasValue<WartungVertraegeAnlage>(Anlagenart.Anlage)
                .HasValue<WartungVertraegeGruppenanlage>(Anlagenart.Gruppe)
                .HasValue<WartungVertraegeRahmenanlage>(Anlagenart.Rahmen)
                .HasValue(Anlagenart.Undefiniert);
        }
    }
}
