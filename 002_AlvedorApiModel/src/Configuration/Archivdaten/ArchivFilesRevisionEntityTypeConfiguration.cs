/*
 * Maps ArchivFilesRevision for EF Core. It is keyed by Id and has two foreign keys stored in
 * fk-prefixed columns instead of the conventional names.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivFilesRevisionEntityTypeConfiguration : IEntityTypeConfiguration<ArchivFilesRevision>
{
    public void Configure(EntityTypeBuilder<ArchivFilesRevision> builder)
    {
        builder.HasKey(e => e.Id);
        // This is the same relationship that ArchivFiles.Revisions configures, so both sides must
        // use ArchivFileId as the key.
        builder.Property(e => e.ArchivFileId).HasColumnName("fkArchivFiles");
        builder.Property(e => e.ArchivId).HasColumnName("fkArchive");

        // Each revision references one Archive. WithMany() without a navigation means Archive has
        // no list of its revisions.
        builder.HasOne(d => d.Archiv)
            .WithMany()
            .HasForeignKey(p => p.ArchivId);
    }
}
