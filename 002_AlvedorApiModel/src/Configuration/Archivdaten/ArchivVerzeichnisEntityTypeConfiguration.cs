/*
 * Maps ArchivVerzeichnis for EF Core, keyed by Id. A directory holds many links, and each link
 * points back through VerzeichnisId.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivVerzeichnisEntityTypeConfiguration : IEntityTypeConfiguration<ArchivVerzeichnis>
{
    public void Configure(EntityTypeBuilder<ArchivVerzeichnis> builder)
    {
        builder.HasKey(e => e.Id);
        // The link configuration describes this same relationship from the other side and stores
        // VerzeichnisId in fkArchivVerzeichnis. Both sides must name the same key.
        builder.HasMany(d => d.VerzeichnisLinks)
            .WithOne(d => d.Verzeichnis)
            .HasForeignKey(d => d.VerzeichnisId);
    }
}
