/*
 * Binds WartungVorschauMonat to the WartungsVorschauMonate table with Id as its key.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartunVorschauMonatEntityTypeConfiguration : IEntityTypeConfiguration<WartungVorschauMonat>
    {
        public void Configure(EntityTypeBuilder<WartungVorschauMonat> builder)
        {
            builder.ToTable("WartungsVorschauMonate");
            // The link back to WartungVorschau is set up from the other side, in
            // WartungVorschauEntityTypeConfiguration.
            builder.HasKey(e => e.Id);
        }
    }
}
