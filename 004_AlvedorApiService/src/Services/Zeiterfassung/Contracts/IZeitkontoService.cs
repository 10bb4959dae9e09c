/*
 * Declares a single asynchronous load of a DtoZeitkonto for a given date.
 */
using Alvedor.Api.Service.Dto.Zeiterfassung.Zeitkonto;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeitkontoService
    {
        Task<DtoZeitkonto> LoadZeitKontoAsync(DateTime datum);
    }
}
