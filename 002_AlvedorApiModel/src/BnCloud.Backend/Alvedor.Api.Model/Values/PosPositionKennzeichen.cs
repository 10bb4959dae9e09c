namespace Alvedor.Api.Model.Values;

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
}
