/*
 * Adds only an Anlage reference typed WartungGruppenanlage, null until assigned.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungSonderpreiseGruppenanlage : WartungSonderpreise
{
    public WartungGruppenanlage Anlage { get; set; } = null!;
}
