/*
 * Maps EPost with Id as key and stores ArchivFilesRevisionId in column FkArchivFilesRevisionId; no
 * relationship for that column is declared here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class EPostEntityTypeConfiguration : IEntityTypeConfiguration<EPost>
{
    public void Configure(EntityTypeBuilder<EPost> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.ArchivFilesRevisionId).HasColumnName("FkArchivFilesRevisionId");
    }
}
