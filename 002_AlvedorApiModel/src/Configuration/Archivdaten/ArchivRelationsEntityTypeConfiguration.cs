/*
 * Maps ArchivRelations for EF Core with Id as key. ArchivHeaderId is stored in the fkArchivHeader
 * column, which ArchivHeader.Relations uses as its foreign key.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivRelationsEntityTypeConfiguration : IEntityTypeConfiguration<ArchivRelations>
{
    public void Configure(EntityTypeBuilder<ArchivRelations> builder)
    {
        builder.HasKey(e => e.Id);
        builder.Property(e => e.ArchivHeaderId).HasColumnName("fkArchivHeader");
    }
}
