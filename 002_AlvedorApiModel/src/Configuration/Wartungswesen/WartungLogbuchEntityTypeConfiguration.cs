/*
 * Maps WartungLogbuch to the WartungsLogbuch table. It renames two columns with an Fk prefix and
 * ties each entry to the entity behind LogbuchArt.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungLogbuchEntityTypeConfiguration : IEntityTypeConfiguration<WartungLogbuch>
    {
        public void Configure(EntityTypeBuilder<WartungLogbuch> builder)
        {
            builder.ToTable("WartungsLogbuch");
            builder.HasKey(a => a.Id);
            builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");
            builder.Property(e => e.LogbuchArtId).HasColumnName("FkLogbuchArt");
            // LogbuchArtId in FkLogbuchArt is the foreign key, and WithMany() without an argument
            // gives the principal no collection of entries.
            builder.HasOne(e => e.LogbuchArt).WithMany().HasForeignKey(e => e.LogbuchArtId);
        }
    }
}
