/*
 * Plain data holder for one row keyed by the string AnlagenNr, with nullable descriptive strings,
 * a nullable GeraetDrucken flag, a long IdWartGeraete and nullable Ebene and SortIndex integers.
 */
using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartGeraete
{
    public string AnlagenNr { get; set; } = null!;

    public string? Geraetedaten { get; set; }

    public string? Bauteil { get; set; }

    public string? Hersteller { get; set; }

    public string? Type { get; set; }

    public string? SerienNr { get; set; }

    public string? Baujahr { get; set; }

    public string? TextNr { get; set; }

    public string? ArtikelNummer { get; set; }

    public string? InfoText { get; set; }

    /// <summary>
    /// Nullable bool, so callers must treat null separately from false.
    /// </summary>
    public bool? GeraetDrucken { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public long IdWartGeraete { get; set; }

    public int? Ebene { get; set; }

    public int? SortIndex { get; set; }

    public WartGeraete()
    {
    }

}
