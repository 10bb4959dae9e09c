/*
 * Declares Id as the primary key of GoBDProtokoll and leaves table and column naming to EF Core
 * conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class GoBDProtokollEntityTypeConfiguration : IEntityTypeConfiguration<GoBDProtokoll>
{
    public void Configure(EntityTypeBuilder<GoBDProtokoll> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
