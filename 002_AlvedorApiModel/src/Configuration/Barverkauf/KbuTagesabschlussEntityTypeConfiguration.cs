/*
 * Registers Id as the primary key of KbuTagesabschluss for the EF Core model; no relationships or
 * column names are set.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KbuTagesabschlussEntityTypeConfiguration : IEntityTypeConfiguration<KbuTagesabschluss>
{
    public void Configure(EntityTypeBuilder<KbuTagesabschluss> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
