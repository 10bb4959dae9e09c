/*
 * Bidder header with catalogue, remark, cover letter text and address key. Like PsBietergruppen it
 * starts its GruppenKoepfe set empty, and that shared join type links bidders and groups from both
 * sides.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsBieterkopf
{
    public PsBieterkopf()
    {
        this.GruppenKoepfe = new HashSet<PsBietergruppeBieterkopf>();
    }

    public int Id { get; set; }
    public string Bieter { get; set; }
    public string Katalog { get; set; }
    public string Bemerkung { get; set; }
    public string AnschreibenIndi { get; set; }
    public string Adresskuerzel { get; set; }

    public ICollection<PsBietergruppeBieterkopf> GruppenKoepfe { get; set; }

}
