/*
 * Stores one GrdNummer with its text content, optionally tied to a Benutzer and Mandant, a
 * GrunddatenTyp and a timestamp.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Grunddaten;

public partial class GrdFelde
{
    public string GrdNummer { get; set; } = null!;
    public string? GrdInhalt { get; set; }
    public byte[]? UpsizeTs { get; set; }
    public long Id { get; set; }
    public string? Benutzer { get; set; }
    public string? Mandant { get; set; }
    public GrunddatenTyp? Typ { get; set; }
    public DateTime? Zeitstempel { get; set; }
}
