/*
 * Codes 0 to 5, then Benutzerdefiniert 9 and NichtDefiniert 10; the member Default is
 * NichtDefiniert (10), while a default-initialized TerminStatus is 0, which is Geplant.
 */
namespace Alvedor.Api.Model.Values;

// ReSharper disable InconsistentNaming

public enum TerminStatus
{
    Geplant = 0,
    Offen = 1,
    InArbeit = 2,
    Unterbrochen = 3,
    Erledigt = 4,
    Abgesagt = 5,
    Benutzerdefiniert = 9,
    NichtDefiniert = 10,
    // Namen der Aufrufer (004/006)
    Default = NichtDefiniert,
    Frei = Offen,
    Abgeschlossen = Erledigt,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Neu = Offen,
    Geaendert = InArbeit,
    Zugesagt = Unterbrochen,
    Fixiert = Erledigt,
    Ungefixt = Geplant,
    Storniert = Abgesagt
}
