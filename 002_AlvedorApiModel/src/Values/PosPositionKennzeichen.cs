namespace Alvedor.Api.Model.Values;

/// <summary>
/// Values 1 to 6 each have two names: the position kinds and the maintenance-contract flags share
/// them. A stored 1 reads back as both Alternativ and ArbeitMaterialFrei.
/// </summary>
public enum PosPositionKennzeichen
{
    Normal = 0,
    Alternativ = 1,
    EventualMitPreis = 2,
    EventualOhnePreis = 3,
    Garantie = 4,
    Kulanz = 5,
    Unterposition = 6,
    Dummy = 7,
    // Namen der Aufrufer (004, Positionen der Wartungsverträge): Kennzeichen nach PosSaSZ/PosZsKZ (1-Grün … 6-Frei)
    Unbekannt = -1,
    Zusatzleistung = Normal,
    ArbeitMaterialFrei = 1,
    ZusatzleistungeInArbeitEnthalten = 2,
    ZusatzleistungNurMaterialFrei = 3,
    ZusatzleistungOhneMaterialFrei = 4,
    MaterialFrei = 5,
    ZusatzleistungMitMaterialFrei = 6,
    Standardposition = Normal, // Name der Aufrufer (004, MfrConnect)
    // Kennzeichen der Regie-/Wartungspositionen (RegiePos, Vorgangsanzeige): PosSaSZ A (Lohn; PosZsKZ G/B/K), N, U, D, E
    Lohn = 10,
    Ganztag = 11,
    Halbtag = 12,
    Konjunktion = 13,
    Material = 14,
    Urlaub = 15,
    Deputat = 16,
    Eigenleistung = 17,
    // Kennzeichen der Projektpositionen (Position, Vorgangsanzeige Projekt): PosSaSZ A (Angebot; PosZsKZ G/B/K) und die Subzeilen
    Angebot = 20,
    Angebot_Verzicht = 21,
    Angebot_Bedarf = 22,
    Angebot_Info_Kurztext = 23,
    Nebenangebot = 24,
    Unbestimmt = 25,
    Gestrichen = 26,
}
