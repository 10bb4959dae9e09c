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
}
