/*
 * Registers DbQueryValue<int> as a keyless EF Core entity, so it only receives query results and
 * is never tracked or written back.
 */
using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration;

internal class DbQueryValueEntityTypeConfigurationInt : IEntityTypeConfiguration<DbQueryValue<int>>
{
    public void Configure(EntityTypeBuilder<DbQueryValue<int>> builder)
    {
        builder.HasNoKey();
    }
}
