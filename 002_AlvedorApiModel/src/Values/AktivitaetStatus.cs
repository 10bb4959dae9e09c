namespace Alvedor.Api.Model.Values;

/// <summary>
/// No member is 0, so an unset value matches no status name.
/// </summary>
public enum AktivitaetStatus : short
{
    Offen = 100,
    InArbeit = 200,
    Zurueckgestellt = 210,
    Erledigt = 300,
    Abgeschlossen = Erledigt, // Name der Aufrufer (004, HalloPetraService)
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Neu = Offen,
    InBearbeitung = InArbeit,
    WarteAufExterneBuchung = Zurueckgestellt
}
