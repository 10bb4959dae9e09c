/*
 * Declares LagerIdQuant as the primary key of LagerArtikelQuantifikation and leaves its table and
 * column names to EF Core conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class LagerArtikelQuantifikationEntityTypeConfiguration : IEntityTypeConfiguration<LagerArtikelQuantifikation>
{
    public void Configure(EntityTypeBuilder<LagerArtikelQuantifikation> builder)
    {
        builder.HasKey(e => e.LagerIdQuant);
    }
}
