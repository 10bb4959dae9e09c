namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

/// <summary>
/// Two-field lookup record: an int key, Zahlungart, and an optional text.
/// </summary>
public class RebZahlungArt
{
    public int Zahlungart { get; set; }
    public string? Bezeichnung { get; set; }
}
