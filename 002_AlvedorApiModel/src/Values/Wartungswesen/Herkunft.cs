namespace Alvedor.Api.Model.Values.Wartungswesen;

/// <summary>
/// An unset value is 0, Manuell. AusGarantie, Auftragspool, Ausführung, SchKlein and
/// Technikzentrale share that value.
/// </summary>
public enum Herkunft
{
    Manuell = 0,
    Intervall = 1,
    Vertrag = 2,
    Softwarepflegevertrag = 3,
    // Name der Aufrufer (004, Termine): Garantieaufträge werden von Hand angelegt
    AusGarantie = Manuell,
    // Namen der Aufrufer (004, Wartung)
    AusIntervall = Intervall,
    Wartung = Intervall,
    Sollmeldung = Intervall,
    AusVertrag = Vertrag,
    Softwarepflege = Softwarepflegevertrag,
    Auftragspool = Manuell,
    Ausführung = Manuell,
    SchKlein = Manuell,
    Technikzentrale = Manuell,
}
