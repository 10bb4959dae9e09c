/*
 * Registers Id as the primary key of ArchivStempel for the EF Core model; no relationships or
 * column names are set.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class ArchivStempelEntityTypeConfiguration : IEntityTypeConfiguration<ArchivStempel>
{
    public void Configure(EntityTypeBuilder<ArchivStempel> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
