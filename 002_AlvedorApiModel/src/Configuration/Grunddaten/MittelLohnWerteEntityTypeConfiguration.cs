/*
 * Sets Id as the primary key of MittelLohnWerte for Entity Framework Core and leaves all other
 * column mapping to the default conventions.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MittelLohnWerteEntityTypeConfiguration : IEntityTypeConfiguration<MittelLohnWerte>
{
    public void Configure(EntityTypeBuilder<MittelLohnWerte> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
