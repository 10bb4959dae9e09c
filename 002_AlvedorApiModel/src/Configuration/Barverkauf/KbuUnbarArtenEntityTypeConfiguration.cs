/*
 * Registers Id as the primary key of KbuUnbarArten; all other columns follow EF Core naming
 * conventions.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KbuUnbarArtenEntityTypeConfiguration : IEntityTypeConfiguration<KbuUnbarArten>
{
    public void Configure(EntityTypeBuilder<KbuUnbarArten> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
