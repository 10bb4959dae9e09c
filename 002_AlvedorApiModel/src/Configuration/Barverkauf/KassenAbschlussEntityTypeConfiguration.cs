/*
 * Registers Id as the primary key of KassenAbschluss for the EF Core model; no relationships or
 * column names are set.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KassenAbschlussEntityTypeConfiguration : IEntityTypeConfiguration<KassenAbschluss>
{
    public void Configure(EntityTypeBuilder<KassenAbschluss> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
