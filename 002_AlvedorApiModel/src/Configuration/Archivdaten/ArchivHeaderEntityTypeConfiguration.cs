/*
 * Maps ArchivHeader, the record that archive files, relations and a directory link hang from. Id
 * is its key, and it owns collections of files and relations. It also has three separate address
 * references. The column names for the file and relation keys are set in the ArchivFiles and
 * ArchivRelations configurations.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivHeaderEntityTypeConfiguration : IEntityTypeConfiguration<ArchivHeader>
{
    public void Configure(EntityTypeBuilder<ArchivHeader> builder)
    {
        builder.HasKey(e => e.Id);
        
        builder.HasMany(d => d.Files)
            .WithOne(f => f.ArchivHeader)
            .HasForeignKey(d => d.ArchivHeaderId);

        builder.HasMany(d => d.Relations)
            .WithOne(r => r.ArchivHeader)
            .HasForeignKey(d => d.ArchivHeaderId);

        // Each Hauptadresse has its own relationship and its own key property, HAdrNrGes1 to
        // HAdrNrGes3. WithMany() gives the address entity no back-collection, so the three links
        // do not clash.
        builder.HasOne(d => d.Hauptadresse1)
            .WithMany()
            .HasForeignKey(d => d.HAdrNrGes1);

        builder.HasOne(d => d.Hauptadresse2)
            .WithMany()
            .HasForeignKey(d => d.HAdrNrGes2);

        builder.HasOne(d => d.Hauptadresse3)
            .WithMany()
            .HasForeignKey(d => d.HAdrNrGes3);
    }
}
