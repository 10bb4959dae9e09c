/*
 * Identifies a process by its number and kind.
 */
using Alvedor.Api.Service.Enums.LieferscheinApp;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoVorgang
{
    public string VorgangsNr { get; set; }
    public VorgangsArt Vorgangsart { get; set; }
}
