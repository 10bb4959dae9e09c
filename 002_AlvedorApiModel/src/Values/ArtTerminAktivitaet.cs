/*
 * Three stored values, Keine 0, Intern 1 and Extern 2; every later name is an alias of one of
 * these.
 */
namespace Alvedor.Api.Model.Values;

public enum ArtTerminAktivitaet
{
    Keine = 0,
    Intern = 1,
    Extern = 2,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Nein = Keine,
    Termin = Intern,
    Trigger = Intern,
    TaetigkeitImTermin = Intern,
    AbsoluterTermin = Extern,
    Ausloeser = Extern,
    TelefonatImTermin = Extern
}
