/*
 * Public contract that loads the DtoRaumbuch entries for one anlagenNr.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungRaumbuchService
{
    Task<IEnumerable<DtoRaumbuch>> LoadRaumbuchEintraegeAsync(string anlagenNr);
}
