/*
 * Describes an address-assignment role: an optional id, the role name and a standard-role flag.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoAdresszuordnungArt
{
    public int? Id { get; set; }

    public string Rolle { get; set; }

    public bool StandardRolle { get; set; }
}
