/*
 * Holds the same two existence flags without a project number. Both read false when unset.
 */
namespace Alvedor.Api.Service.Dto.Baustellenlager;

public class DtoBaustellenlagerVorhanden
{
    public bool BaustellenlagerVorhanden { get; set; }
    public bool KommissionslagerVorhanden { get; set; }
}
