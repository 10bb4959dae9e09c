/*
 * Short-backed; None and Unbekannt share -1, and several aliases reuse 0 to 2, so ToString on a
 * shared value may return any of its names.
 */
namespace Alvedor.Api.Model.Values;

public enum AktivitaetVorgangsart : short
{
    None = -1,
    Projekt = 0,
    Regie = 1,
    Wartung = 2,
    Adresse = 3,
    Bestellung = 4,
    Eingangsrechnung = 5,
    Sonstiges = 99,
    WartAnlage = Wartung,
    Unbekannt = None,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Aufgabe = Projekt,
    Kunde = Regie,
    Monteur = Wartung,
    Ticket = Wartung
}
