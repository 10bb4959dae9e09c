/*
 * Resolves the warehouse structure setting and the articles stored under a given storage location.
 * LoadArtikelInLagerverzeichnisAsync chains the private helpers in a fixed order. The location's
 * full path yields the IDs of that location and every location below it. Those IDs yield distinct
 * stock numbers from the quantity table, and each number gets a fixed prefix. The prefixed numbers
 * then go in batches to the reference service and on to the article helper. Both public methods
 * read through the shared context and raise AlvedorDataException when the required setting or
 * location is absent.
 */
using LinqKit;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Lager.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.Lager;

internal class LagerService : ILagerService 
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<LagerService> _logger;
    private readonly IArtikelServiceHelper _artikelService;
    private readonly IReferenzService _referenzService;
    /// <summary>
    /// Key of the settings row whose value LoadLagerverzeichnisAsync returns as the structure.
    /// </summary>
    private const string HptlStrukturKey = "HPTL_Struktur";
    /// <summary>
    /// Upper bound on stock numbers per reference lookup; for example 1200 numbers are sent as
    /// batches of 500, 500 and 200.
    /// </summary>
    private const int BatchSize = 500;

    public LagerService(
        IAlvedorContext ctx, 
        ILogger<LagerService> logger, 
        IArtikelServiceHelper artikelService, 
        IReferenzService referenzService
    )
    {
        _ctx = ctx;
        _logger = logger;
        _artikelService = artikelService;
        _referenzService = referenzService;
    }

    public async Task<string> LoadLagerverzeichnisAsync()
    {
        _logger.LogTrace("{Method} ()",nameof(LoadLagerverzeichnisAsync));
        var result = await _ctx.HptlEinstellungen
                               .Where(e => e.Schluessel == HptlStrukturKey)
                               .Select(e => e.Wert)
                               .FirstOrDefaultAsync();
        // A missing row and an empty value are treated alike, so callers never receive null or an
        // empty string.
        if(string.IsNullOrEmpty(result)){
            throw new AlvedorDataException("Das Lager wurde im Hauptsystem noch nie geöffnet. Dadurch ist die Lagerstruktur nicht gesetzt und kann nicht geladen werden");
        }
        return result;
    }

    public async Task<IEnumerable<DtoArtikel>> LoadArtikelInLagerverzeichnisAsync(int lagerortId, string[] kataloge)
    {
        _logger.LogTrace("{Method} ({lagerortIds}, {kataloge})",nameof(LoadArtikelInLagerverzeichnisAsync), lagerortId, kataloge);
        var lagerortIds = await LoadUntergeordneteLagerortIdsAsync(lagerortId);
        var lagernummern = await LoadLagernummernAsync(lagerortIds.ToList());
        // Stops early with an empty list, so the reference and article services are not called
        // when no stock is recorded below the location.
        if (!lagernummern.Any())
        {
            return new List<DtoArtikel>();
        }
        // The reference lookup receives the prefixed numbers, not the raw ones read from the
        // quantity table.
        lagernummern = AddLagerkatalogKuerzel(lagernummern);
        var artikel = new List<DtoArtikel>();
        foreach(var lagernummernBatch in lagernummern.Batch(batchSize: BatchSize))
        {
            // Each batch is resolved separately and its articles are appended in batch order; an
            // exception in any batch ends the whole call.
            var referenzen = (await _referenzService.LoadReferenzenAsync(lagernummernBatch, kataloge)).ToList();
            var artikelBatch = await _artikelService.LoadArtikelbySchluesselAsync(referenzen);
            artikel.AddRange(artikelBatch);
        }

        return artikel;
    }

    private async Task<List<int>> LoadUntergeordneteLagerortIdsAsync(int lagerortId)
    {
        _logger.LogTrace("{Method} ({lagerortIds})",nameof(LoadUntergeordneteLagerortIdsAsync), lagerortId);
        var lagerortPfad = await _ctx.HptlLagerorte
                                     .Where(inner => inner.Id == lagerortId)
                                     .Select(inner => inner.PfadKomplett)
                                     .FirstOrDefaultAsync();
        if(string.IsNullOrEmpty(lagerortPfad)){
            throw new AlvedorDataException($"Es wurde kein Lagerort zu Id \"{lagerortId}\" gefunden.");
        }
        // The prefix match on the full path returns the location itself as well as every entry
        // whose path begins with that path, i.e. its descendants.
        var lagerortIds = await _ctx.HptlLagerorte
                                    .Where(lagerorte => lagerorte.PfadKomplett.StartsWith(lagerortPfad))
                                    .Select(lagerort => lagerort.Id)
                                    .ToListAsync();
        return lagerortIds;
    }

    private Task<List<string>> LoadLagernummernAsync(IList<int> lagerortIds)
    {
        _logger.LogTrace("{Method} ({lagerortIds})",nameof(LoadLagernummernAsync), lagerortIds);
        // Rows without a location are excluded first, so the -1 fallback is never used for them;
        // Distinct removes numbers stocked in several of the locations.
        return _ctx.HptlLagerArtikelQuantifikation
                   .Where(q => q.LagerortId != null && lagerortIds.Contains(q.LagerortId!.GetValueOrDefault(-1)))
                   .Select(q => q.LagerNr)
                   .Distinct()
                   .ToListAsync();
    }

    private List<string> AddLagerkatalogKuerzel(IList<string> lagernummern)
    {
        // Prepends the same fixed string to every number, keeping order and count unchanged.
        return lagernummern.Select(l => "@@@@" + l).ToList();
    }
}
