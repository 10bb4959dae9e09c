namespace Alvedor.Api.Model.Values;

public enum Positionsart
{
    Titel = 0,
    Position = 1,
    TextPosition = 2,
    Zuschlag = 3
}
