namespace Alvedor.Api.Model.Values.Journal;

//ZahlungStatus
public enum ZahlungStatus
{
    /// <summary>
    /// Values 3 to 6 are not used. An unset value is 0, which is Offen.
    /// </summary>
    Offen = 0,
    Teilzahlung = 1,
    Bezahlt = 2,
    TeilVerrechnet = 7,
    Verrechnet = 8,
    Storno = 9,
    // Namen der Aufrufer (004, HalloPetraService: unbezahlte Rechnungen)
    NichtBezahlt = Offen,
    Teilbezahlt = Teilzahlung,
}
