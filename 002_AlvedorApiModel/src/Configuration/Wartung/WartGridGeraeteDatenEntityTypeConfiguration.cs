/*
 * Sets Id as the primary key of WartGridGeraeteDaten; all other mappings are left to EF Core's
 * conventions.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartGridGeraeteDatenEntityTypeConfiguration : IEntityTypeConfiguration<WartGridGeraeteDaten>
{
    public void Configure(EntityTypeBuilder<WartGridGeraeteDaten> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
