/*
 * A room book entry identified by a numeric Key and a RaumbuchKey text, listing its DtoGeraet
 * devices.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoRaumbuch
{
    public int Key { get; set; }
    public string RaumbuchKey { get; set; }
    public string Bezeichnung { get; set; }
    public IEnumerable<DtoGeraet> Geraete { get; set; }
}
