/*
 * Serves article data: it pages and counts a catalog's articles, lists quantity units, and
 * searches articles either through Elasticsearch or through a direct database query, depending on
 * a factory flag. Article rows are always read from a database context that the context factory
 * opens per catalog or area key. Every read that yields DtoArtikel first builds a mapper
 * configuration from the current user's EK and VK price rights. Elasticsearch supplies only keys
 * and scores; the rows are then loaded from the database and ordered by score.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using ICSharpCode.SharpZipLib.BZip2;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;

namespace Alvedor.Api.Service.Services.Artikel;

internal class ArtikelService(
    ILogger<ArtikelService> logger,
    IArtikelDbContextFactory artikelDbContextFactory,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService,
    IAlvedorContext ctx,
    IElasticSearchServiceFactory elasticSearchServiceFactory,
    ICultureService cultureService) : IArtikelService
{
    /// <summary>
    /// Upper limit on results for both search paths: it is passed as the requested count to
    /// Elasticsearch and used as Take in the direct search.
    /// </summary>
    private const int MaxArtikel = 50;

    /// <summary>
    /// Pages through one catalog's articles in Schluessel order; the fixed ordering keeps Skip/Take
    /// pages stable, e.g. offset 100 and count 50 return the 101st to 150th article by key.
    /// </summary>
    public async Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, int offset, int count)
    {
        logger.LogTrace("{Method} ({katalog}, {offset}, {count})", nameof(LoadArtikelAsync), katalog, offset, count);

        var mapper = await CreateMapperAsync();

        // The scope is disposed only after the awaited ToListAsync has finished, so the context
        // stays alive for the whole query.
        using var scope = artikelDbContextFactory.GetDbContext(katalog, out var dbContext);

        return await dbContext.ArtSatzA.Where(a => a.Bereich == katalog).OrderBy(a => a.Schluessel)
            .Skip(offset)
            .Take(count)
            .ProjectTo<DtoArtikel>(mapper)
            .ToListAsync();
    }

    /// <summary>
    /// Counts all articles of the catalog, with the same Bereich filter the paging method uses, so
    /// it gives the total for LoadArtikelAsync pages.
    /// </summary>
    public async Task<int> LoadArtikelGesamtAnzahlAsync(string katalog)
    {
        logger.LogTrace("{Method} ({katalog})", nameof(LoadArtikelGesamtAnzahlAsync), katalog);
        using var scope = artikelDbContextFactory.GetDbContext(katalog, out var dbContext);
        ((DbContext)dbContext).Database.SetCommandTimeout(60);
        return await dbContext.ArtSatzA.Where(a => a.Bereich == katalog).CountAsync();
    }

    public async Task<IEnumerable<DtoOptionItem<DtoMengenEinheit>>> LoadMengenEinheitenAsync()
    {
        logger.LogTrace("{Method} ()", nameof(LoadMengenEinheitenAsync));

        // Skips units without MengenInt text. The first non-empty segment of the
        // semicolon-separated text, trimmed, serves both as Einheit and as the option label, e.g.
        // " kg;Kilogramm" gives "kg". A null MengenNK becomes 0 decimal places.
        var result = await ctx.MengenEh.Where(e => !string.IsNullOrEmpty(e.MengenInt))
            .Select(e => new DtoOptionItem<DtoMengenEinheit>(new DtoMengenEinheit
                {
                    AnzahlNachkommastellen = e.MengenNK ?? 0,
                    Einheit = e.MengenInt.Split(';', StringSplitOptions.RemoveEmptyEntries)[0].Trim()
                },
                e.MengenInt.Split(';', StringSplitOptions
                    .RemoveEmptyEntries)[0].Trim()))
            .ToListAsync();

        return result;
    }

    public Task<IEnumerable<DtoArtikel>> SearchArtikelAsync(string searchTerm, string katalog)
    {
        logger.LogTrace("{Method} ({searchTerms}, {katalog})", nameof(SearchArtikelAsync), searchTerm, katalog);
        // Only null or empty terms return an empty list without any query; whitespace-only terms
        // are still searched.
        if (string.IsNullOrEmpty(searchTerm))
        {
            return Task.FromResult((IEnumerable<DtoArtikel>) []);
        }

        // Elasticsearch is restricted to the given catalog here, while the direct path filters by
        // the same value as Bereich.
        return elasticSearchServiceFactory.IsElasticSearchArtikelAktiv
            ? SearchArtikelElasticSearchAsync(searchTerm, katalog, maxartikelOptimiert: MaxArtikel)
            : SearchArtikelDirectAsync(searchTerm, katalog);
    }

    public Task<IEnumerable<DtoArtikel>> SearchLagerArtikelAsync(string searchTerm)
    {
        logger.LogTrace("{Method} ({searchTerm})", nameof(SearchLagerArtikelAsync), searchTerm);
        // IsNullOrWhiteSpace also covers null and empty, so whitespace-only terms return an empty
        // list as well.
        if (string.IsNullOrEmpty(searchTerm) || string.IsNullOrWhiteSpace(searchTerm))
        {
            return Task.FromResult((IEnumerable<DtoArtikel>) []);
        }

        // Without Elasticsearch, the direct path always throws, so searching stocked articles only
        // works when Elasticsearch is active.
        return elasticSearchServiceFactory.IsElasticSearchArtikelAktiv
            ? SearchArtikelElasticSearchAsync(searchTerm, nurLagernde: true, maxartikelOptimiert: MaxArtikel)
            : SearchLagerArtikelDirectAsync(searchTerm);
    }

    private async Task<IEnumerable<DtoArtikel>> SearchArtikelDirectAsync(string searchTerm, string bereich)
    {
        logger.LogTrace("{Method} ({searchTerm}, {bereich})", nameof(SearchArtikelDirectAsync), searchTerm, bereich);
        var mapper = await CreateMapperAsync();

        // Results are ordered by key and capped at MaxArtikel rows.
        return await CreateSearchQueryArtikel(searchTerm, bereich)
            .OrderBy(a => a.Schluessel)
            .ProjectTo<DtoArtikel>(mapper)
            .Take(MaxArtikel)
            .ToListAsync();
    }

    /// <summary>
    /// Joins ArtSatzA with ArtSatzB on Schluessel and keeps articles whose PreisHistorie contains
    /// "_OMD". It returns the first anzahl of them in key order, mapped to DtoArtikel.
    /// </summary>
    private async Task<IEnumerable<DtoArtikel>> GetArtikelDirectOmdAsync(int anzahl, string bereich)
    {
        logger.LogTrace("{Method} ({anzahl}, {bereich})", nameof(GetArtikelDirectOmdAsync), anzahl, bereich);
        var mapper = await CreateMapperAsync();

        using var scope = artikelDbContextFactory.GetDbContext(bereich, out var dbContext);
        var artikelAll = await dbContext.ArtSatzA
            .Join(dbContext.ArtSatzB,
                artSatzA => artSatzA.Schluessel,
                artikelsatzB => artikelsatzB.Schluessel,
                (a, b) => new { a, b })
            .Where(p => p.b.PreisHistorie != null && p.b.PreisHistorie.Contains("_OMD"))
            .OrderBy(a => a.b.Schluessel)
            .Select(a => a.a)
            .ProjectTo<DtoArtikel>(mapper)
            .Take(anzahl)
            .ToListAsync();

        return artikelAll;
    }

    private Task<IEnumerable<DtoArtikel>> SearchLagerArtikelDirectAsync(string searchTerm)
    {
        logger.LogTrace("{Method} ({searchTerm})", nameof(SearchLagerArtikelDirectAsync), searchTerm);
        throw new AlvedorInvalidOperationException("Suche nach lagernden Artikel wird nur mit Elastic-Search unterstützt.");
    }

    /// <summary>
    /// A null katalog searches without a catalog restriction; nurLagernde is passed to the search
    /// as a condition.
    /// </summary>
    private async Task<IEnumerable<DtoArtikel>> SearchArtikelElasticSearchAsync(string searchTerm,
        string katalog = null, bool nurLagernde = false, int maxartikelOptimiert = 50)
    {
        logger.LogTrace("{Method} ({searchTerms}, {katalog}, {nurLagernde})", nameof(SearchArtikelElasticSearchAsync), searchTerm, katalog, nurLagernde);
        var searchServiceArtikel = await elasticSearchServiceFactory.CreateSearchServiceAsync();

        var searchParameterArtikel = new DtoSearchParameterArtikel
        {
            Suchbegriff = searchTerm,
            Einschraenkung = new DtoArtikelCondition { NurLagernde = nurLagernde },
            Count = maxartikelOptimiert
        };

        if (!string.IsNullOrEmpty(katalog))
        {
            // The catalog restriction is set only when a catalog is given, so an empty string also
            // searches all catalogs.
            searchParameterArtikel.Einschraenkung.Kataloge = new[] { katalog };
        }

        Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis.DtoSuchergebnisContainer<Alvedor.ElasticSearch.Library.Model.Dto.Documents.DtoArtikel> result;
        try
        {
            result = await searchServiceArtikel
                .SearchAsync<Alvedor.ElasticSearch.Library.Model.Dto.Documents.DtoArtikel, ArtikelFelder,
                    DtoArtikelCondition>(searchParameterArtikel);
        }
        catch (Exception ex)
        {
            // Any failure of the search call is rethrown as AlvedorInvalidOperationException,
            // keeping the message and the original exception as the inner exception.
            throw new AlvedorInvalidOperationException(ex.Message, ex);
        }

        if (result == null)
        {
            // A missing result is reported as a server configuration error, not as an empty hit
            // list.
            throw new AlvedorServerConfigurationException("Allgemeiner Konfigurationsfehler.");
        }

        if (result.Total == 0)
        {
            // With no hits, no database context is opened.
            return [];
        }

        // Maps each hit key, upper-cased in the current culture, to its score. ToDictionary throws
        // if two hits have keys that are equal after upper-casing.
        var sortingDirectory = result.Treffer.ToDictionary(t => t.Ergebnis.Schluessel.ToUpper(cultureService.CurrentCulture), t => t.Score);
        var mapper = await CreateMapperAsync();
        List<DtoArtikel> artikelResults = [];

        // The first four characters of a key select the database context, so one query per prefix
        // loads all its keys. For example, "ABCD123" and "ABCD999" share one context "ABCD". Keys
        // shorter than four characters make the range expression throw.
        foreach (var group in sortingDirectory.Keys.GroupBy(s => s[..4], s => s))
        {
            using var scope = artikelDbContextFactory.GetDbContext(group.Key, out var dbContext);
            artikelResults.AddRange(await dbContext.ArtSatzA.Where(a => group.Contains(a.Schluessel)).ProjectTo<DtoArtikel>(mapper).ToListAsync());
        }

        // Orders rows by descending score. The lookup key is upper-cased the same way as the
        // dictionary keys, so it matches whatever case the database returns.
        return artikelResults.OrderByDescending(a => sortingDirectory[a.Schluessel.ToUpper(cultureService.CurrentCulture)]);
    }

    private IQueryable<ArtSatzA> CreateSearchQueryArtikel(string searchTerm, string bereich)
    {
        using var scope = artikelDbContextFactory.GetDbContext(bereich, out var dbContext);
        var filterResult = dbContext.ArtSatzA.AsQueryable();
        // Restricts to the area before the term filters are applied.
        filterResult = filterResult.Where(a => a.Bereich == bereich);
        // Each space-separated term adds its own Where, so every term must match, each in at least
        // one of the listed fields. For example, "schraube m8" needs both "schraube" and "m8" to
        // appear, possibly in different fields. Null fields are tested before Contains.
        return searchTerm.Split(" ")
            .Aggregate(filterResult, (current, term) => current.Where(artikel => artikel.Schluessel.Contains(term) ||
                                                                                 (artikel.Kurztext1 != null && artikel.Kurztext1.Contains(term)) ||
                                                                                 (artikel.Kurztext2 != null && artikel.Kurztext2.Contains(term)) ||
                                                                                 (artikel.Eannr != null && artikel.Eannr.Contains(term)) ||
                                                                                 (artikel.Matchcode != null && artikel.Matchcode.Contains(term)) ||
                                                                                 (artikel.AlternativNr != null && artikel.AlternativNr.Contains(term)) ||
                                                                                 (artikel.HerstNummer != null && artikel.HerstNummer.Contains(term)) ||
                                                                                 (artikel.Benutzer1 != null && artikel.Benutzer1.Contains(term)) ||
                                                                                 (artikel.Benutzer2 != null && artikel.Benutzer2.Contains(term)) ||
                                                                                 (artikel.Benutzer3 != null && artikel.Benutzer3.Contains(term)) ||
                                                                                 (artikel.Benutzer4 != null && artikel.Benutzer4.Contains(term)) ||
                                                                                 (artikel.Benutzer5 != null && artikel.Benutzer5.Contains(term)) ||
                                                                                 (artikel.Benutzer6 != null && artikel.Benutzer6.Contains(term)) ||
                                                                                 (artikel.Benutzer7 != null && artikel.Benutzer7.Contains(term)) ||
                                                                                 (artikel.Benutzer8 != null && artikel.Benutzer8.Contains(term)) ||
                                                                                 (artikel.Benutzer9 != null && artikel.Benutzer9.Contains(term)) ||
                                                                                 (artikel.Benutzer10 != null && artikel.Benutzer10.Contains(term))));
    }
        
    /// <summary>
    /// Reads the rights on each call, so every query uses the current user's price rights. First
    /// throws if the loaded rights lack either right.
    /// </summary>
    private async Task<IConfigurationProvider> CreateMapperAsync()
    {
        List<DtoRecht> rechte = (await rechtService.LoadRechteByIdsAsync(Recht.EKPreisAnzeigen, Recht.VKPreisAnzeigen)).ToList();
        // A right counts as granted at level Lesen or higher; the EK right sets the netto flag and
        // the VK right sets the brutto flag.
        bool nettoPreiseAnzeigen = rechte.First(r => r.Recht == Recht.EKPreisAnzeigen).Level >= RechtLevel.Lesen;
        bool bruttoPreiseAnzeigen = rechte.First(r => r.Recht == Recht.VKPreisAnzeigen).Level >= RechtLevel.Lesen;

        // The configuration maps only ArtSatzA to DtoArtikel and passes both flags to MapArtikel,
        // with brutto first.
        var mapper = mapperConfigurationFactory.Create(cfg => cfg.CreateMap<ArtSatzA, DtoArtikel>().MapArtikel(bruttoPreiseAnzeigen, nettoPreiseAnzeigen));
        return mapper;
    }
}
