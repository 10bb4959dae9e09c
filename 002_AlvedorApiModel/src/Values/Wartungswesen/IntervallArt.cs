namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum IntervallArt
{
    /// <summary>
    /// EinIntervall shares 0 with NichtDefiniert, so the two cannot be told apart.
    /// </summary>
    NichtDefiniert = 0,
    Monat = 1,
    Kw = 2,
    // Namen der Aufrufer (004): einmaliges Intervall (Monat im Wartungsjahr), alle x Monate, alle x Kalenderwochen, nach Betriebsstunden
    EinIntervall = NichtDefiniert,
    MonatIntervall = Monat,
    Monate = Monat,
    WochenIntervall = Kw,
    Kalenderwochen = Kw,
    Stunden = 3,
}
