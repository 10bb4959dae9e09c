/*
 * Registers Id as the primary key of KasseLogBelegPos. Configure sets no relationship to
 * KasseLogBeleg and no column names.
 */
using Alvedor.Api.Model.Entities.BarverkaufProtokoll;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.BarverkaufProtokoll;

internal class KasseLogBelegPosEntityTypeConfiguration : IEntityTypeConfiguration<KasseLogBelegPos>
{
    public void Configure(EntityTypeBuilder<KasseLogBelegPos> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
