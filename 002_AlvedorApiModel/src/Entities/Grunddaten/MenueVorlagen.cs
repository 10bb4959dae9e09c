namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record. The constructor starts Laschen as an empty HashSet, so entries can be added at
/// once, though the setter still allows null.
/// </summary>
public class MenueVorlagen
{
    public MenueVorlagen()
    {
        Laschen =new HashSet<MenueLaschen>();
    }
    public int Id { get; set; }
    public string? Bezeichnung { get; set; }
    public string? ZugewieseneBenutzer { get; set; }
    public string? ZugewiesenVon { get; set; }
    public DateTime? ZugewiesenAm { get; set; }

    public ICollection<MenueLaschen>? Laschen { get; set; }
}
