/*
 * Maps ArchivFiles for EF Core. Id is the key, the header reference is stored in the
 * fkArchivHeader column, and each file owns a collection of revisions.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivFilesEntityTypeConfiguration : IEntityTypeConfiguration<ArchivFiles>
{
    public void Configure(EntityTypeBuilder<ArchivFiles> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.ArchivHeaderId).HasColumnName("fkArchivHeader");

        // Revisions point back through ArchivFileId, which the revision configuration stores in
        // the fkArchivFiles column.
        builder.HasMany(d => d.Revisions)
            .WithOne(f => f.ArchivFile)
            .HasForeignKey(d => d.ArchivFileId);
    }
}
