namespace Alvedor.Api.Model.Values;

/***********************************************************************
 * Falls dieser Wertebereich erweitert wird
 * in Extensions/TerminTypExtensions.cs ergänzen!!!
 ********************************************************************* */
public enum TerminTyp
{
    /// <summary>
    /// An unset value is 0, Projekt, not NichtZugewiesen (-1) or NichtDefiniert (8).
    /// </summary>
    Projekt = 0,
    Regie = 1,
    Wartung = 2,
    Urlaub = 3,
    Krank = 4,
    Schule = 5,
    Telefonat = 6,
    Sonstige = 7,
    NichtDefiniert = 8,
    Benutzereigen = 9,
    NichtZugewiesen = -1, //ob das gut ist :/ aber es ist das Ergebnis von sonstige Projekte, Regie...,
    // Feiertage (nur angezeigt, nicht gespeichert)
    Feiertag = 10,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Krankheit = Krank,
    /// <summary>
    /// These aliases add no values, so ToString may return either name for the same number.
    /// </summary>
    Sonstiges = Sonstige,
    Allgemein = NichtDefiniert,
    Benutzerdefiniert = Benutzereigen
}
