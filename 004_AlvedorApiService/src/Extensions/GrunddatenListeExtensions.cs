using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Lesen von Schaltern aus einer Liste geladener Grunddaten (MobilerMonteurEinstellungService).
/// </summary>
public static class GrunddatenListeExtensions
{
    /// <summary>
    /// Ob der Schalter <paramref name="grdNummer"/> gesetzt ist: Inhalt "1", "-1" (VB True) oder "true"; fehlt er, ist er nicht gesetzt.
    /// </summary>
    public static bool Parse(this IEnumerable<DtoGrunddaten> grunddaten, string grdNummer)
    {
        // The number is matched case-insensitively and only the first match counts. A null list or
        // a missing entry gives null, which reads as not set.
        var inhalt = grunddaten?
            .FirstOrDefault(g => string.Equals(g.GrdNummer, grdNummer, StringComparison.CurrentCultureIgnoreCase))?
            .GrdInhalt?
            .Trim();

        return inhalt == "1" || inhalt == "-1" || string.Equals(inhalt, "true", StringComparison.OrdinalIgnoreCase);
    }
}
