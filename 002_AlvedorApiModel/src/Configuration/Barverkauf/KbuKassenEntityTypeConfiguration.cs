/*
 * Registers Id as the primary key of KbuKassen; all other columns follow EF Core naming
 * conventions.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KbuKassenEntityTypeConfiguration : IEntityTypeConfiguration<KbuKassen>
{
    public void Configure(EntityTypeBuilder<KbuKassen> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
