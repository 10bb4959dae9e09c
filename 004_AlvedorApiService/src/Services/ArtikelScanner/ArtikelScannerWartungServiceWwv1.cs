/*
 * Looks up a maintenance order in WartAuftraege by its exact AuftragsNr and returns it as an
 * article-scanner Vorgang, with Betreff as the subject and ProjAdr as AdrNrGes.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.ArtikelScanner;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.ArtikelScanner;

/// <summary>Wartungsaufträge als Vorgang des Artikelscanners (Wartungswesen V1: WartAuftraege); null, wenn es den Auftrag nicht gibt.</summary>
internal class ArtikelScannerWartungServiceWwv1(ILogger<ArtikelScannerWartungServiceWwv1> logger, IAlvedorContext ctx) : IArtikelScannerWartungService
{
    public Task<DtoArtikelScannerVorgang> LoadWartungVorgangAsync(string vorgangNr)
    {
        logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadWartungVorgangAsync), vorgangNr);

        // The projection runs in the database. With no match FirstOrDefaultAsync yields null, and
        // with several matches only the first is used.
        return ctx.WartAuftraege.Where(a => a.AuftragsNr == vorgangNr)
            .Select(a => new DtoArtikelScannerVorgang { VorgangNr = a.AuftragsNr, Betreff = a.Betreff, AdrNrGes = a.ProjAdr })
            .FirstOrDefaultAsync();
    }
}
