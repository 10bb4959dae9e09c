/*
 * Maps ExtRechBelegeingang with Id as its key and binds three properties to snake_case column
 * names. All other properties keep the column names that EF Core derives by convention.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.ExtRechBelegeingang
/// </summary>
internal class ExtRechBelegeingangEntityTypeConfiguration : IEntityTypeConfiguration<ExtRechBelegeingang>
{
    public void Configure(EntityTypeBuilder<ExtRechBelegeingang> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.Id);

        // The property and column names differ here, so renaming either side means changing this
        // mapping too, or queries will hit a missing column.
        builder.Property(e => e.MandantAlvedorId).HasColumnName("mandantkwp_id");
        builder.Property(e => e.WaehrungCode).HasColumnName("waehrung_code");
        builder.Property(e => e.ZahlungsartNr).HasColumnName("zahlungsart_nr");
    }
}
