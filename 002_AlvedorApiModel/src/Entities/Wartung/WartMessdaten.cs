/*
 * Plain data holder for one row keyed by MDatenKey, linking an AnlagenNr and a Datum to a
 * Messdaten string.
 */
using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartMessdaten
{
    public string MDatenKey { get; set; } = null!;

    public string? AnlagenNr { get; set; }

    public DateTime? Datum { get; set; }

    public string? Messdaten { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public WartMessdaten()
    {
    }

}
