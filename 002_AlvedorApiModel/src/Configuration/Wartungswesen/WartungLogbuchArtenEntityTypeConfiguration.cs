/*
 * Binds WartungLogbuchArten to the WartungsLogbuchArten table with Id as its key.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungLogbuchArtenEntityTypeConfiguration : IEntityTypeConfiguration<WartungLogbuchArten>
    {
        public void Configure(EntityTypeBuilder<WartungLogbuchArten> builder)
        {
            builder.ToTable("WartungsLogbuchArten");
            // WartungLogbuch refers to this key through FkLogbuchArt, so a change to Id's type has
            // to match LogbuchArtId there.
            builder.HasKey(a => a.Id);
        }
    }
}
