namespace Alvedor.Api.Model.Values.Termindaten;

/// <summary>
/// This enum is backed by byte, so it cannot hold the -1 that other enums here use.
/// </summary>
public enum MontStrgEinstellungArt : byte
{
    Terminart = 0,
    Status = 1,
    // benutzerdefinierte Termin-Typen
    Typ = 2,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    TerminArt = Terminart
}
