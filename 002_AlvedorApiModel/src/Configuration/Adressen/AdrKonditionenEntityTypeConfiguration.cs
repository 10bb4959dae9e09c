/*
 * Tells EF Core that KonditionsNr identifies each AdrKonditionen row; no relationships or column
 * mappings are configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrKonditionenEntityTypeConfiguration : IEntityTypeConfiguration<AdrKonditionen>
{
    public void Configure(EntityTypeBuilder<AdrKonditionen> builder)
    {
        builder.HasKey(e => e.KonditionsNr);
    }
}
