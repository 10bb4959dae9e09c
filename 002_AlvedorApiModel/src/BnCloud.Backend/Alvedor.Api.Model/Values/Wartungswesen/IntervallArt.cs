namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum IntervallArt
{
    NichtDefiniert = 0,
    Monat = 1,
    Kw = 2
}
