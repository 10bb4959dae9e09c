namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with an int key, nullable metadata, an optional byte-array image and two fixed
/// runs of free string slots, Feld1 to Feld8 and Register01 to Register20. It has no logic.
/// </summary>
public class OrdnerBeschriftung
{
    public int Id { get; set; }
    public int? AbtNr { get; set; }
    public string? UserCreate { get; set; }
    public string? Art { get; set; }
    /// <summary>
    /// Bild is a raw byte array with no format or length field beside it.
    /// </summary>
    public byte[]? Bild { get; set; }
    /// <summary>
    /// The Feld slots carry no typing, so any meaning for a slot rests with the code that fills it.
    /// </summary>
    public string? Feld1 { get; set; }
    public string? Feld2 { get; set; }
    public string? Feld3 { get; set; }
    public string? Feld4 { get; set; }
    public string? Feld5 { get; set; }
    public string? Feld6 { get; set; }
    public string? Feld7 { get; set; }
    public string? Feld8 { get; set; }
    /// <summary>
    /// The number of register slots is fixed by this property list, so a twenty-first register
    /// needs a new property, not just more data.
    /// </summary>
    public string? Register01 { get; set; }
    public string? Register02 { get; set; }
    public string? Register03 { get; set; }
    public string? Register04 { get; set; }
    public string? Register05 { get; set; }
    public string? Register06 { get; set; }
    public string? Register07 { get; set; }
    public string? Register08 { get; set; }
    public string? Register09 { get; set; }
    public string? Register10 { get; set; }
    public string? Register11 { get; set; }
    public string? Register12 { get; set; }
    public string? Register13 { get; set; }
    public string? Register14 { get; set; }
    public string? Register15 { get; set; }
    public string? Register16 { get; set; }
    public string? Register17 { get; set; }
    public string? Register18 { get; set; }
    public string? Register19 { get; set; }
    public string? Register20 { get; set; }
}
