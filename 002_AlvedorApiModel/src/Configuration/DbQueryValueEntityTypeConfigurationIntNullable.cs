/*
 * Marks DbQueryValue<int?> as keyless for EF Core; such entities hold query results and cannot be
 * inserted, updated or deleted.
 */
namespace Alvedor.Api.Model.Configuration;

using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


internal class DbQueryValueEntityTypeConfigurationIntNullable : IEntityTypeConfiguration<DbQueryValue<int?>>
{
    public void Configure(EntityTypeBuilder<DbQueryValue<int?>> builder)
    {
        builder.HasNoKey();
    }
}
