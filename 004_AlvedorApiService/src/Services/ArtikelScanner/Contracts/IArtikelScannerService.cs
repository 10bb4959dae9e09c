/*
 * Declares the article scanner flow: fetch setup, load an order by number, and load stock article
 * info by stock number with an optional location id. Then save one of three booking kinds: order
 * to stock, inventory, or stock to stock.
 */
using Alvedor.Api.Service.Dto.ArtikelScanner;
using Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

namespace Alvedor.Api.Service.Services.ArtikelScanner.Contracts
{
    public interface IArtikelScannerService
    {
        Task<DtoArtikelScannerSetup> GetSetupAsync();
        Task<DtoArtikelScannerVorgang> LoadVorgangAsync(string vorgangNr);
        Task<DtoLagerartikelInfo> LoadLagerartikelInfoAsync(string lagerNr, int? lagerId = null);
        Task SaveLagerVorgangBuchungAsync(DtoLagerVorgangBuchung buchung);
        Task SaveInventurBuchungAsync(DtoInventurBuchung buchung);
        Task SaveLagerLagerBuchungAsync(DtoLagerLagerBuchung buchung);
    }
}
