/*
 * Maps the WartungAdresszuordnungArten entity to table WartungsAdresszuordnungArten, keyed on Id,
 * leaving all other columns to EF Core conventions.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungAdresszuordnungArtenEntityTypeConfiguration : IEntityTypeConfiguration<WartungAdresszuordnungArten>
{
    public void Configure(EntityTypeBuilder<WartungAdresszuordnungArten> builder)
    {
        builder.ToTable("WartungsAdresszuordnungArten");

        builder.HasKey(a => a.Id);
    }
}
