/*
 * Marks the three-argument DbQueryValue<int, string, int?> as keyless, so EF Core can materialize
 * query rows into it without tracking or saving them.
 */
using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration;

internal class DbQueryValueIntStringIntEntityTypeConfigurationInt : IEntityTypeConfiguration<DbQueryValue<int, string, int?>>
{
    public void Configure(EntityTypeBuilder<DbQueryValue<int, string, int?>> builder)
    {
        builder.HasNoKey();
    }
}
