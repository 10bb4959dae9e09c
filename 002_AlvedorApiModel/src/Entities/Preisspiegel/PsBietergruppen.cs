/*
 * A named bidder group whose members are reached through PsBietergruppeBieterkopf join rows,
 * started as an empty set.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsBietergruppen
{
    public PsBietergruppen()
    {
        this.GruppenKoepfe = new HashSet<PsBietergruppeBieterkopf>();
    }

    public int GruppenId { get; set; }
    public string Bezeichnung { get; set; }
    public ICollection<PsBietergruppeBieterkopf> GruppenKoepfe { get; set; }
}
