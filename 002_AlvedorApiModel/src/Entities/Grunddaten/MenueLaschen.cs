/*
 * A menu tab that belongs to a MenueVorlagen through MenueVorlagenId and MenueVorlage and owns the
 * MenueGruppen that point back to it through MenueLaschenId.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;

public partial class MenueLaschen
{
    public MenueLaschen()
    {
        Gruppen = new HashSet<MenueGruppen>();
    }

    public int Id { get; set; }
    public int? MenueVorlagenId { get; set; }
    public string Bezeichnung { get; set; } = null!;
    public int? RibbonIndex { get; set; }

    public ICollection<MenueGruppen> Gruppen { get; set; }
    public MenueVorlagen? MenueVorlage { get; set; }
}
