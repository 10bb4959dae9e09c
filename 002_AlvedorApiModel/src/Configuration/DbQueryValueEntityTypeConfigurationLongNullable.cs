/*
 * Marks DbQueryValue<long?> as keyless; each closed generic type is its own EF Core entity type
 * and needs its own registration.
 */
namespace Alvedor.Api.Model.Configuration;

using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

internal class DbQueryValueEntityTypeConfigurationLongNullable : IEntityTypeConfiguration<DbQueryValue<long?>>
{
    public void Configure(EntityTypeBuilder<DbQueryValue<long?>> builder)
    {
        builder.HasNoKey();
    }
}
