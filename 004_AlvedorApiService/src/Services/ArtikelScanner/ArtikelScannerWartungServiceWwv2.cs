/*
 * Looks up a Regie maintenance order in RegieWartung by its exact ProjNr and returns it as an
 * article-scanner Vorgang, with ProjBezeichnung as Betreff and ProjAdr as AdrNrGes.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.ArtikelScanner;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.ArtikelScanner;

/// <summary>Wartungsaufträge als Vorgang des Artikelscanners (Wartungswesen V2: Regie-Wartungsaufträge); null, wenn es den Auftrag nicht gibt.</summary>
internal class ArtikelScannerWartungServiceWwv2(ILogger<ArtikelScannerWartungServiceWwv2> logger, IAlvedorContext ctx) : IArtikelScannerWartungService
{
    public Task<DtoArtikelScannerVorgang> LoadWartungVorgangAsync(string vorgangNr)
    {
        logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadWartungVorgangAsync), vorgangNr);

        // The projection runs in the database. With no match FirstOrDefaultAsync yields null, and
        // with several matches only the first is used.
        return ctx.RegieWartung.Where(w => w.ProjNr == vorgangNr)
            .Select(w => new DtoArtikelScannerVorgang { VorgangNr = w.ProjNr, Betreff = w.ProjBezeichnung, AdrNrGes = w.ProjAdr })
            .FirstOrDefaultAsync();
    }
}
