/*
 * Sets Id as the key of WartAuftragMat explicitly, though that name would also match EF Core's key
 * convention.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAuftragMatEntityTypeConfiguration : IEntityTypeConfiguration<WartAuftragMat>
{
    public void Configure(EntityTypeBuilder<WartAuftragMat> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
