/*
 * Declares RohstGewichtId as the primary key of LagerGewichtRohstoffe, leaving table and column
 * naming to EF Core conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class LagerGewichtRohstoffeEntityTypeConfiguration : IEntityTypeConfiguration<LagerGewichtRohstoffe>
{
    public void Configure(EntityTypeBuilder<LagerGewichtRohstoffe> builder)
    {
        builder.HasKey(e => e.RohstGewichtId);
    }
}
