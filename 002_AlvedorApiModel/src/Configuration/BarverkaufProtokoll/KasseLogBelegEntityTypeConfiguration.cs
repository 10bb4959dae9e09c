/*
 * Registers Id as the primary key of KasseLogBeleg for the EF Core model; no relationships or
 * column names are set.
 */
using Alvedor.Api.Model.Entities.BarverkaufProtokoll;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.BarverkaufProtokoll;

internal class KasseLogBelegEntityTypeConfiguration : IEntityTypeConfiguration<KasseLogBeleg>
{
    public void Configure(EntityTypeBuilder<KasseLogBeleg> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
