/*
 * Plain data holder for one row tied by IntervallId, with a Schluessel, a non-nullable decimal
 * Menge, a required Kurztext1, an optional Kurztext2, Mengeneinheit and KostenArt, plus
 * ErfasstDatum/ErfasstUser and GeaendertDatum/GeaendertUser stamps.
 */
using System;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Block-Artikel oder NETTO-Positionen zur Bedarfsliste
/// </summary>
public partial class WartungBlockartikel
{
    public int Id { get; set; }

    public int IntervallId { get; set; }

    public string Schluessel { get; set; } = null!;

    public decimal Menge { get; set; }

    public string Kurztext1 { get; set; } = null!;

    public string? Kurztext2 { get; set; }

    public string? Mengeneinheit { get; set; }

    public short? KostenArt { get; set; }

    public DateTime ErfasstDatum { get; set; }

    public string ErfasstUser { get; set; } = null!;

    public DateTime? GeaendertDatum { get; set; }

    public string? GeaendertUser { get; set; }

    public WartungBlockartikel()
    {
    }

}
