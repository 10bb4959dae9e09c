using Alvedor.Api.Service.Dto.Allgemein;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Lesen des Inhalts von Grunddaten.
/// </summary>
public static class GrunddatenExtensions
{
    /// <summary>Der Inhalt (JSON) als Objekt; ohne Grunddaten oder ohne Inhalt der Standardwert.</summary>
    public static T AsObjectAsync<T>(this DtoGrunddaten grunddaten)
        => string.IsNullOrEmpty(grunddaten?.GrdInhalt) ? default : JsonConvert.DeserializeObject<T>(grunddaten.GrdInhalt);

    /// <summary>Ob der Inhalt der (Schalter-)Grunddaten den Wert <paramref name="wert"/> hat, z. B. "1" für gesetzt.</summary>
    public static bool IsGrdInhaltSetAsync(this DtoGrunddaten grunddaten, int wert)
        => grunddaten?.GrdInhalt?.Trim() == wert.ToString();
}
