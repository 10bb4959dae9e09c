/*
 * Contract that resolves a DtoArchivBezug from a Bezugsart and a bezug string, with Anlagenart set
 * to Kaeltetechnik when it is omitted.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts
{
    public interface IBezugSucheLocatorService
    {
        Task<DtoArchivBezug> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Kaeltetechnik);
    }
}
