/*
 * Adds only an Anlage reference typed WartungRahmenanlage, null until assigned.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungSonderpreiseRahmenanlage : WartungSonderpreise
{
    public WartungRahmenanlage Anlage { get; set; } = null!;
}
