/*
 * Maps ErlGrp keyed by AbtNr, with UpsizeTs and Bezeichnung stored under differently named
 * columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class ErlGrpEntityTypeConfiguration : IEntityTypeConfiguration<ErlGrp>
{
    public void Configure(EntityTypeBuilder<ErlGrp> builder)
    {
        builder.HasKey(e => e.AbtNr);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'

        // Rechnung refers to ErlGrp through this AbtNr key, so changing the key breaks that
        // relationship.
        builder.Property(p => p.Bezeichnung).HasColumnName("AbtText");
    }
}
