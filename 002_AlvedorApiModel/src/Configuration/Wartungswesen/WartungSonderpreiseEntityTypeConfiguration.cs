/*
 * Maps the WartungSonderpreise hierarchy into the single WartungsSonderpreise table. Both prices
 * use the Money column type, and an Anlagenart column tells the subtypes apart.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Alvedor.Api.Model.Entities.Wartungswesen;
    using Alvedor.Api.Model.Values.Wartungswesen;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    internal class WartungSonderpreiseEntityTypeConfiguration : IEntityTypeConfiguration<WartungSonderpreise>
    {
        public void Configure(EntityTypeBuilder<WartungSonderpreise> builder)
        {
            builder.ToTable("WartungsSonderpreise");
            builder.HasKey(a => a.Id);
            // Setting the store type to Money overrides the default decimal column type that EF
            // would choose for these prices.
            builder.Property(i => i.Bruttopreis).HasColumnType("Money");
            builder.Property(i => i.Sonderpreis).HasColumnType("Money");

            // Rows whose Anlagenart is Anlage, Gruppe or Rahmen load as the matching subtype, and
            // rows with Undefiniert load as the base WartungSonderpreise. On save, each type
            // writes its own value back into this column.
            builder.HasDiscriminator<Anlagenart>("Anlagenart")
                .HasValue<WartungSonderpreiseWartungAnlage>(Anlagenart.Anlage)
                .HasValue<WartungSonderpreiseGruppenanlage>(Anlagenart.Gruppe)
                .HasValue<WartungSonderpreiseRahmenanlage>(Anlagenart.Rahmen)
                .HasValue(Anlagenart.Undefiniert);
        }
    }
}
