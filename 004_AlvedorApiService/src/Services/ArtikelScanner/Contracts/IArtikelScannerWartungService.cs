/*
 * Declares loading a maintenance order by number into the scanner order type.
 */
using Alvedor.Api.Service.Dto.ArtikelScanner;

namespace Alvedor.Api.Service.Services.ArtikelScanner.Contracts
{
    public interface IArtikelScannerWartungService
    {
        Task<DtoArtikelScannerVorgang> LoadWartungVorgangAsync(string vorgangNr);
    }
}
