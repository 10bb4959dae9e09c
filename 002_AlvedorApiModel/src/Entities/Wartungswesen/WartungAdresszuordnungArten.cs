/*
 * Plain data holder for one role entry: an int Id, a Rolle name and a StandardRolle flag.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public partial class WartungAdresszuordnungArten
{
    public int Id { get; set; }

    public string Rolle { get; set; } = null!;

    public bool StandardRolle { get; set; }

    public WartungAdresszuordnungArten()
    {
    }

}
