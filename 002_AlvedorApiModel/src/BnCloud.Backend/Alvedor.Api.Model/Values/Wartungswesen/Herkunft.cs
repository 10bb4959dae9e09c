namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum Herkunft
{
    Manuell = 0,
    Intervall = 1,
    Vertrag = 2,
    Softwarepflegevertrag = 3
}
