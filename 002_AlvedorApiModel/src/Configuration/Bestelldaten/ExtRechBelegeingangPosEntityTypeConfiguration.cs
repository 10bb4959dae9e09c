/*
 * Maps invoice-receipt positions with a composite key of BelegId and PosNr. It also binds six
 * properties to column names that differ from the property names.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.ExtRechBelegeingangPos
/// </summary>
internal class ExtRechBelegeingangPosEntityTypeConfiguration : IEntityTypeConfiguration<ExtRechBelegeingangPos>
{
    public void Configure(EntityTypeBuilder<ExtRechBelegeingangPos> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => new { e.BelegId, e.PosNr });

        // BelegId is part of the key and is stored in Beleg_id, so a PosNr is unique only within
        // one Beleg. For example, positions (7, 1) and (8, 1) can coexist, but a second (7, 1)
        // breaks the key.
        builder.Property(e => e.BelegId).HasColumnName("Beleg_id");
        builder.Property(e => e.AuftragNr).HasColumnName("auftrag_nr");
        builder.Property(e => e.Zuschlag1).HasColumnName("Zuschlag_1");
        builder.Property(e => e.Zuschlag1Typ).HasColumnName("Zuschlag_1_typ");
        builder.Property(e => e.Zuschlag2).HasColumnName("Zuschlag_2");
        builder.Property(e => e.Zuschlag2Typ).HasColumnName("Zuschlag_2_typ");
    }
}
