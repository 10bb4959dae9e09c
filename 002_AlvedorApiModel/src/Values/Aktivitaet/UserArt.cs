/*
 * Informiert, Teilnehmer and Vorstandsuser all equal Benutzer (0), so they cannot be told apart
 * from it at runtime.
 */
namespace Alvedor.Api.Model.Values.Aktivitaet;
public enum UserArt : short
{
    Benutzer = 0,
    Geraet = 1,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Informiert = Benutzer,
    Teilnehmer = Benutzer,
    Vorstandsuser = Benutzer
}
