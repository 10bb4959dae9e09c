using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts
{
    public interface IBezugSucheService
    {
        /// <summary>
        /// Unterstützter Bezugsart für diesen Service.<br />
        /// Pro Bezugsart muss dieser Service einzeln sein, da teilweise viele Catch-All Bezüge behandelt werden.
        /// </summary>
        Bezugsart[] Type { get; }

        /// <summary>
        /// Expects a Bezugsart from Type; Anlagenart defaults to Kaeltetechnik, as in the locator.
        /// </summary>
        Task<DtoArchivBezug> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlahenart = Anlagenart.Kaeltetechnik);
    }
}
