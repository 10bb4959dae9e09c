namespace Alvedor.Api.Model.Values;

public enum Positionsart
{
    Titel = 0,
    Position = 1,
    TextPosition = 2,
    Zuschlag = 3,
    // Namen der Aufrufer (004)
    Artikel = Position,
    Text = TextPosition,
    Textposition = TextPosition,
    // Namen der Aufrufer (004, Positionen der Wartungsverträge)
    Normal = Position,
    Zwischentitel = Zuschlag,
    /// <summary>
    /// Bedarfsposition is the only new value; no other name shares 4.
    /// </summary>
    Bedarfsposition = 4,
}
