/*
 * Gives KalkulationsdatenEinstellwerte the primary key Id for Entity Framework Core and leaves
 * column names and types to the framework's default conventions.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class KalkulationsdatenEinstellwerteEntityTypeConfiguration : IEntityTypeConfiguration<KalkulationsdatenEinstellwerte>
{
    public void Configure(EntityTypeBuilder<KalkulationsdatenEinstellwerte> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
