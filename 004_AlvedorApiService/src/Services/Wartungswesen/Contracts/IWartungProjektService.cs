/*
 * Public contract that loads DtoAnlagenProjekt entries for a list of Anlagen numbers.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungProjektService
{
    Task<IEnumerable<DtoAnlagenProjekt>> LoadAnlagenProjekteAsync(IList<string> anlagenNr);
}
