/*
 * A menu group that belongs to a MenueLaschen through MenueLaschenId and MenueLasche and holds its
 * MenueProgramme. The Programme collection starts empty in the constructor.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class MenueGruppen
{
    public MenueGruppen()
    {
        Programme = new HashSet<MenueProgramme>();
    }

    public int Id { get; set; }
    public int? MenueLaschenId { get; set; }
    public string Bezeichnung { get; set; } = null!;
    public int? RibbonIndex { get; set; }

    public ICollection<MenueProgramme> Programme { get; set; }
    
    public MenueLaschen? MenueLasche { get; set; }
}
