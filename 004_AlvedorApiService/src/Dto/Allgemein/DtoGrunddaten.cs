using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Ein Eintrag der Grunddaten (Tabelle GrdFelde).
/// </summary>
public class DtoGrunddaten
{
    public long Id { get; set; }

    public string GrdNummer { get; set; }

    public string GrdInhalt { get; set; }

    public string Benutzer { get; set; }

    public string Mandant { get; set; }

    /// <summary>
    /// Nullable, because an entry may carry no GrunddatenTyp at all.
    /// </summary>
    public GrunddatenTyp? Typ { get; set; }
}
