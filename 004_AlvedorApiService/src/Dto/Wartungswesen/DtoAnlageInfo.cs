/*
 * Identifies a facility by its number together with its Anlagenart.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoAnlageInfo
{
    public string Anlagennummer { get; set; }

    public Anlagenart Anlagenart { get; set; }
}
