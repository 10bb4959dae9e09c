/*
 * One bidder's price for a key, with the times and users for return to the project and for
 * ordering, plus its components and corrections.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsPreise
{
    /// <summary>
    /// Both child sets start empty so components and corrections can be added at once; the Bieter
    /// reference stays null until set.
    /// </summary>
    public PsPreise()
    {
        this.Zusammensetzungen = new HashSet<PsPreisZusammensetzung>();
        this.Korrekturen = new HashSet<PsPreiseKorr>();
    }

    public string Id { get; set; }

    public string PSBieterId { get; set; }

    public PsBieter? Bieter { get; set; }

    public string Schluessel { get; set; }

    public decimal? Preis { get; set; }

    public DateTime? ProjBackAt { get; set; }

    public string ProjBackUser { get; set; }
    public DateTime? OrderedAt { get; set; }

    public string OrderedUser { get; set; }

    public ICollection<PsPreisZusammensetzung> Zusammensetzungen { get; set; }

    public ICollection<PsPreiseKorr> Korrekturen { get; set; }
}
