/*
 * A plain record of a holiday with a label, an optional time window, a FeiertagArt kind and entry
 * and change info.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class FeierTage
{
    public int Id { get; set; }

    /// <summary>
    /// Datum is text, not a DateTime, while the time window fields below are DateTime?.
    /// </summary>
    public string Datum { get; set; }

    public string Bezeichnung { get; set; }

    public DateTime? VonUhrzeit { get; set; }

    public DateTime? BisUhrzeit { get; set; }

    public Alvedor.Api.Model.Values.FeiertagArt Art { get; set; }

    public string UserErfasst { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public string UserAenderung { get; set; }

    public DateTime? DatumAenderung { get; set; }
}
