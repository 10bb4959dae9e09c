/*
 * Stored codes are Keine -1 and 0 to 3, declared out of numeric order; every later name aliases
 * one of them.
 */
namespace Alvedor.Api.Model.Values.Archiv;

public enum Hauptbezugsart
{
    Regie = 0,
    Projekt = 1,
    Wartungsanlage = 2,
    Keine = -1,
    Wartungsauftrag = 3,
    // Namen der Aufrufer (004, Archiv-Bezugsuche); gespeichert werden die Werte oben
    Kunde = Regie,
    /// <summary>
    /// Reinigung equals Wartungsauftrag (3), not Wartungsanlage (2) like Wartung, Anlage and the
    /// other aliases below.
    /// </summary>
    Reinigung = Wartungsauftrag,
    Auftrag = Regie,
    Geplant = Projekt,
    Wartung = Wartungsanlage,
    Wartungsanlagen = Wartungsanlage,
    Anlage = Wartungsanlage,
    BetreuteAnlage = Wartungsanlage,
    WVertraege = Wartungsanlage,
    LeerOderSonstiges = Keine,
    NichtZugeordnet = Keine,
    Ohne = Keine
}
