/*
 * Holds one entry with a required AnlagenNummer, an Anlagenart value, an optional Datum, a
 * LogbuchArtId key beside its LogbuchArt reference, and text and stamp fields.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungLogbuch
{
    public int Id { get; set; }
    public string AnlagenNummer { get; set; } = null!;
    public Anlagenart Anlagenart { get; set; }
    public DateTime? Datum { get; set; }
    public int LogbuchArtId { get; set; }
    /// <summary>
    /// Null until assigned; nothing here sets it from LogbuchArtId.
    /// </summary>
    public WartungLogbuchArten LogbuchArt { get; set; } = null!;
    public string? Benutzer { get; set; }
    public string? Beschreibung { get; set; }
    public string? Herkunft { get; set; }
    public string? HerkunftId { get; set; }
    public DateTime ErfasstDatum { get; set; }
    public string? ErfasstUser { get; set; }
    public DateTime? GeaendertDatum { get; set; }
    public string? GeaendertUser { get; set; }
}
