/*
 * Gives RohstoffNotierungenHistory its own primary key Id and declares only that key, with no
 * relationship to RohstoffNotierungen.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class RohstoffNotierungenHistoryEntityTypeConfiguration : IEntityTypeConfiguration<RohstoffNotierungenHistory>
{
    public void Configure(EntityTypeBuilder<RohstoffNotierungenHistory> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
