/*
 * Maps ArchivVerzeichnisLink, which ties one archive header to one directory. It has a many-to-one
 * link to ArchivVerzeichnis and a one-to-one link to ArchivHeader, both with renamed key columns.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivVerzeichnisLinkEntityTypeConfiguration : IEntityTypeConfiguration<ArchivVerzeichnisLink>
{
    public void Configure(EntityTypeBuilder<ArchivVerzeichnisLink> builder)
    {
        builder.HasKey(e => e.Id);

        builder.HasOne(d => d.Verzeichnis)
            .WithMany(a => a.VerzeichnisLinks)
            .HasForeignKey(d => d.VerzeichnisId);

        builder.Property(e => e.VerzeichnisId).HasColumnName("fkArchivVerzeichnis");

        // HasForeignKey<ArchivVerzeichnisLink> makes the link the dependent side holding
        // ArchivHeaderId. EF Core therefore gives that key a unique index, so each header has at
        // most one link.
        builder.HasOne(d => d.ArchivHeader)
            .WithOne(e => e.ArchivVerzeichnisLink)
            .HasForeignKey<ArchivVerzeichnisLink>(e => e.ArchivHeaderId);

        builder.Property(e => e.ArchivHeaderId).HasColumnName("FkArchivHeader");
        
    }
}
