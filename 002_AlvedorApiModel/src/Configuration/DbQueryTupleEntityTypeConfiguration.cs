/*
 * Registers DbQueryTuple<int?, int?> as a keyless Entity Framework Core type, so its rows can be
 * read from queries but never tracked or saved.
 */
namespace Alvedor.Api.Model.Configuration;

using Alvedor.Api.Model.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

internal class DbQueryTupleEntityTypeConfiguration : IEntityTypeConfiguration<DbQueryTuple<int?, int?>>
{
    public void Configure(EntityTypeBuilder<DbQueryTuple<int?, int?>> builder)
    {
        builder.HasNoKey();
    }
}
