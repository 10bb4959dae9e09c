/*
 * Maps RechnungFw with RechNr as primary key, like Rechnung, but declares no relationships; only
 * UpsizeTs gets an explicit column name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class RechnungFwEntityTypeConfiguration : IEntityTypeConfiguration<RechnungFw>
{
    public void Configure(EntityTypeBuilder<RechnungFw> builder)
    {
        builder.HasKey(e => e.RechNr);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'
    }
}
