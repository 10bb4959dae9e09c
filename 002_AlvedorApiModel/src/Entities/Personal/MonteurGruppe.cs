/*
 * A group of fitters with a label and entry and change info, holding its members as
 * MonteurGruppePersonal rows.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class MonteurGruppe
{
    /// <summary>
    /// Starts the member set empty so members can be added right away; the public setter can still
    /// replace it.
    /// </summary>
    public MonteurGruppe()
    {
        this.MonteurGruppePersonal = new HashSet<MonteurGruppePersonal>();
    }

    public int Id { get; set; }

    public string Bezeichnung { get; set; }

    public string UserErfasst { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public string UserAenderung { get; set; }

    public DateTime? DatumAenderung { get; set; }

    public ICollection<MonteurGruppePersonal> MonteurGruppePersonal { get; set; }
}
