namespace Alvedor.Api.Model.Values;

public enum PosTitelKennzeichen
{
    //Nachtrag sind die Filter für alle Titel (werden immer gedruckt)

    Normal = 0,
    /// <summary>
    /// The three values after Normal follow it; Normal at zero is the default.
    /// </summary>
    Alternativ = 1,
    EventualMitPreis = 2,
    EventualOhnePreis = 3
}
