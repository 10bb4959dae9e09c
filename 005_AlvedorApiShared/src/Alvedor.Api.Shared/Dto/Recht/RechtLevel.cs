namespace Alvedor.Api.Shared.Dto.Recht;

public enum RechtLevel : int
{
    Kein = 0,
    Lesen = 10,
    Schreiben = 20,
    Loeschen = 30
}
