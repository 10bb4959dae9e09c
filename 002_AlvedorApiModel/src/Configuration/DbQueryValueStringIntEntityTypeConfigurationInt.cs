/*
 * Registers DbQueryValueStringInt<string, int> as a keyless EF Core entity, a separate type from
 * DbQueryValue, used only to read query results.
 */
using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration;

internal class DbQueryValueStringIntEntityTypeConfigurationInt : IEntityTypeConfiguration<DbQueryValueStringInt<string, int>>
{
    public void Configure(EntityTypeBuilder<DbQueryValueStringInt<string, int>> builder)
    {
        builder.HasNoKey();
    }
}
