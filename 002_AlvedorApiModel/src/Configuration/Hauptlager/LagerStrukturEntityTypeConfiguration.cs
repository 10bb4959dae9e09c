/*
 * Makes StrukturId the primary key of LagerStruktur; this configuration sets no table name,
 * columns or relationships.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class LagerStrukturEntityTypeConfiguration : IEntityTypeConfiguration<LagerStruktur>
{
    public void Configure(EntityTypeBuilder<LagerStruktur> builder)
    {
        builder.HasKey(e => e.StrukturId);
    }
}
