/*
 * Internal extension of the special-search locator contract that adds the LookupType values an
 * implementation exposes through Type.
 */
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    internal interface IWartungSpezialSucheService : IWartungSpezialSucheLocatorService
    {
        IEnumerable<LookupType> Type { get; }
    }
}
