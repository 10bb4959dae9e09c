/*
 * Dispatches a special-search request to every injected search service whose Type list contains
 * the request's LookupType, and concatenates their answers, both for counting and for searching.
 * Matching services are awaited one after another, in the order of the injected collection.
 */
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

internal class WartungSpezialSucheLocatorService(
    ILogger<WartungSpezialSucheLocatorService> logger,
    IEnumerable<IWartungSpezialSucheService> services) : IWartungSpezialSucheLocatorService
{
    private readonly ILogger<WartungSpezialSucheLocatorService> _logger = logger;
    private readonly IEnumerable<IWartungSpezialSucheService> _services = services;

    public async Task<IEnumerable<DtoSpezialSucheErgebnisKategorie>> CountSpezialSucheAsync(DtoSpezialsuche suche)
    {
        _logger.LogTrace("{Method} ({@suche})", nameof(CountSpezialSucheAsync), suche);
        List<DtoSpezialSucheErgebnisKategorie> results = [];

        // Services are chosen before any is called, so an unknown LookupType throws without doing
        // partial work.
        foreach (IWartungSpezialSucheService service in ErmittleZustaendigerService(suche))
        {
            results.AddRange(await service.CountSpezialSucheAsync(suche));
        }

        return results;
    }

    public async Task<IEnumerable<DtoSpezialSucheErgebnisBase>> SearchSpezialSucheAsync(DtoSpezialsuche suche)
    {
        _logger.LogTrace("{Method} ({@suche})", nameof(SearchSpezialSucheAsync), suche);
        List<DtoSpezialSucheErgebnisBase> results = [];

        foreach (IWartungSpezialSucheService service in ErmittleZustaendigerService(suche))
        {
            results.AddRange(await service.SearchSpezialSucheAsync(suche));
        }

        return results;
    }

    private IEnumerable<IWartungSpezialSucheService> ErmittleZustaendigerService(DtoSpezialsuche suche)
    {
        // ToList fixes the matches once; several matches are allowed and all their results are
        // appended.
        List<IWartungSpezialSucheService> serviceNames = _services.Where(s => s.Type.Any(t => t == suche.LookupType)).ToList();

        if (!serviceNames.Any())
        {
            // No matching service means the search area is unknown; the exception names LookupType
            // as the offending argument.
            throw new AlvedorArgumentException($"Such-Bereich ist nicht definiert: {suche.LookupType}", nameof(DtoSpezialsuche.LookupType));
        }

        return serviceNames;
    }
}
