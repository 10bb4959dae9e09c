/*
 * Licence basket holding single-app increases and bundle increases, both null until set.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoLizenzWarenkorb
{
    public IEnumerable<DtoLizenzErhoehen> Einzellizenzen { get; set; }
    public IEnumerable<DtoBundleErhoehen> Bundles { get; set; }
}
