/*
 * Registers DbQueryValue<short?> as a keyless EF Core entity, usable for reading query results but
 * not for change tracking or saving.
 */
namespace Alvedor.Api.Model.Configuration;

using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

internal class DbQueryValueEntityTypeConfigurationShortNullable : IEntityTypeConfiguration<DbQueryValue<short?>>
{
    public void Configure(EntityTypeBuilder<DbQueryValue<short?>> builder)
    {
        builder.HasNoKey();
    }
}
