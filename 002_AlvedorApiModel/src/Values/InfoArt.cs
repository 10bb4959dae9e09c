namespace Alvedor.Api.Model.Values;

/// <summary>
/// Eintrag and SystemMeldung store 0 and 1, the same as Benutzer and System.
/// </summary>
public enum InfoArt
{
    Benutzer = 0, 
    System = 1,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Eintrag = Benutzer,
    SystemMeldung = System
}
