/*
 * Priority entry with id, an optional short value, a label and an icon.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoPrioritaet
{
    public int PrioritaetenId { get; set; }
    public short? Prioritaet { get; set; }
    public string Bezeichnung { get; set; }
    public string Icon { get; set; }    
}
