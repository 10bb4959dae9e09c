/*
 * Declares Id as the primary key of Taetigkeit and leaves the rest of its mapping to Entity
 * Framework Core conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class TaetigkeitEntityTypeConfiguration : IEntityTypeConfiguration<Taetigkeit>
{
    public void Configure(EntityTypeBuilder<Taetigkeit> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
