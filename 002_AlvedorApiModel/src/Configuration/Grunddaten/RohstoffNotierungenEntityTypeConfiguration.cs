/*
 * Gives RohstoffNotierungen the primary key Id for Entity Framework Core, and other properties are
 * mapped by convention without renames or relationships.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class RohstoffNotierungenEntityTypeConfiguration : IEntityTypeConfiguration<RohstoffNotierungen>
{
    public void Configure(EntityTypeBuilder<RohstoffNotierungen> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
