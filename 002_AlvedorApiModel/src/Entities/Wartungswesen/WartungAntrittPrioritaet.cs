namespace Alvedor.Api.Model.Entities.Wartungswesen;

public partial class WartungAntrittPrioritaet
{
    public int Id { get; set; }

    /// <summary>
    /// Required value; every plant priority needs a description.
    /// </summary>
    public string Beschreibung { get; set; } = null!;

    /// <summary>
    /// Darzustellende Farbe des Balkens im RessourceScheduler (Unity)
    /// </summary>
    public int? Farbe { get; set; }

    public WartungAntrittPrioritaet()
    {
    }

}
