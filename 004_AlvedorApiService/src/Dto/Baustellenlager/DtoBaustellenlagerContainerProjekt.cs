/*
 * Pairs a project number with two flags saying whether a commission store and a site store exist
 * for it.
 */
namespace Alvedor.Api.Service.Dto.Baustellenlager;

public class DtoBaustellenlagerContainerProjekt
{
    public string ProjektNr { get; set; }
    public bool KommissionslagerVorhanden { get; set; }
    public bool BaustellenlagerVorhanden { get; set; }
}
