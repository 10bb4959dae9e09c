/*
 * A price-comparison project with its number, title, kind, date, user, schedule, trade, priority,
 * status, change info and intro text. It owns its bidders and positions.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsProjekt
{
    /// <summary>
    /// Both child sets start empty, so bidders and positions can be added at once.
    /// </summary>
    public PsProjekt()
    {
        this.Bieter = new HashSet<PsBieter>();
        this.Positionen = new HashSet<PsPositionen>();
    }

    public int Id { get; set; }

    public string ProjektNr { get; set; }

    public string Bezeichnung { get; set; }

    public byte? Art { get; set; }

    /// <summary>
    /// Datum is non-nullable and reads DateTime.MinValue until set, while Abgabe and the planned
    /// period are nullable.
    /// </summary>
    public DateTime Datum { get; set; }

    public string UserId { get; set; }

    public string Bemerkung { get; set; }

    public short? PosCreated { get; set; }

    public short? PosChanged { get; set; }

    public string Selekt { get; set; }

    public DateTime? Abgabe { get; set; }

    public string Gewerk { get; set; }

    public short? Prioritaet { get; set; }

    public DateTime? GeplZeitraumVon { get; set; }

    public DateTime? GeplZeitraumBis { get; set; }

    public string Kategorie { get; set; }

    public string Info1 { get; set; }

    public string Info2 { get; set; }

    public string Info3 { get; set; }

    public short? Status { get; set; }

    public DateTime? GeaendertAm { get; set; }

    public string GeaendertDurch { get; set; }

    /// <summary>
    /// Bietergruppen holds one int? value, not a set of PsBietergruppen objects.
    /// </summary>
    public int? Bietergruppen { get; set; }

    public int? Abteilung { get; set; }

    public string Vortext { get; set; }

    public bool? NachAufmass { get; set; }

    public bool? Geschrieben { get; set; }

    public ICollection<PsBieter> Bieter { get; set; }

    public ICollection<PsPositionen> Positionen { get; set; }
}
