/*
 * Tells EF Core that RabattKey identifies each AdrRabatte row; nothing beyond the key is
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrRabatteEntityTypeConfiguration : IEntityTypeConfiguration<AdrRabatte>
{
    public void Configure(EntityTypeBuilder<AdrRabatte> builder)
    {
        builder.HasKey(e => e.RabattKey);
    }
}
