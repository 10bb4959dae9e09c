namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Satzkennung einer Position (PosSaKZ), wie die Regie- und Wartungsanzeige sie als Buchstaben prüfen:
/// T Titel, B Bedarfs-/Beschreibungsposition, Z Stammposition (Zeile mit Aufmaßmenge), P Position.
/// </summary>
internal static class ALPositionsArt
{
    /// <summary>
    /// Single letters compared as strings, so case and exact text matter.
    /// </summary>
    public const string Titel = "T";
    public const string Bedarfsposition = "B";
    public const string Stammposition = "Z";
    public const string Position = "P";
}

/// <summary>
/// Status-Subzeile einer Projektposition (PosSaSZ). "A" (Angebot) prüft die Projektanzeige direkt; die übrigen Buchstaben sind
/// aus den Prüfungen der anderen Anzeigen abgeleitet (E Eventualposition wie in der Kalkulationsübersicht) und nicht belegt.
/// </summary>
internal static class ALPositionsStatusSubzeile
{
    public const string Eventualposition = "E";
    public const string Nebenangebot = "N";
    public const string Unbestimmt = "U";
    public const string Gestrichen = "D";
    public const string Alternativ = "L";
}

/// <summary>
/// Bearbeitungsstatus einer Angebotsposition (PosZsKZ bei PosSaSZ "A"), dieselben Buchstaben G/B/K wie bei den Regiepositionen.
/// </summary>
internal static class PosBearbeitungsstatus
{
    /// <summary>
    /// "B" here means Bedarf, the same letter as ALPositionsArt.Bedarfsposition, but it is checked
    /// against a different field (PosZsKZ).
    /// </summary>
    public const string Gefallen = "G";
    public const string Bedarf = "B";
    public const string Kurztext = "K";
}
