/*
 * BuildVorschauAsync takes no input and returns no data, while LoadVorschauAsync returns
 * DtoWartungVorschau items for a DtoWartungVorschauSelektion.
 */
using Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;

namespace Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts
{
    public interface IWartungVorschauService
    {
        Task<IEnumerable<DtoWartungVorschau>> LoadVorschauAsync(DtoWartungVorschauSelektion selektion);

        Task BuildVorschauAsync();
    }
}
