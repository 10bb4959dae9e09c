/*
 * Parses a free-text activity search into plain terms and field filters, validates the filters and
 * checks the user's right to search. The parsed Begriffe and Filter are written back onto the
 * passed search object. The filter keys come from a table of expressions that is built on first
 * use and kept for the lifetime of the instance. When Elasticsearch handles activities, the table
 * leaves out the address and type filters, so searches that use those keys are rejected.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace Alvedor.Api.Service.Services.Aktivitaet.Suche;

internal class AktivitaetenSuchServiceBase
{
    protected readonly ILogger Logger;
    private readonly IRechtService _rechtService;
    private readonly IAktivitaetenSucheHelperFactoryService _aktivitaetenSucheHelperFactoryService;
    private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
    /// <summary>
    /// Created by the factory on first access to SucheHelper and reused afterwards.
    /// </summary>
    private IAktivitaetenSucheHelperService _sucheHelper;
    /// <summary>
    /// Built once by LoadFilterTypes, so a change of the Elasticsearch flag after first use has no
    /// effect on this instance.
    /// </summary>
    private Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> _filterTypes;

    protected AktivitaetenSuchServiceBase(
        ILogger logger,
        IRechtService rechtService,
        IAktivitaetenSucheHelperFactoryService aktivitaetenSucheHelperFactoryService,
        IElasticSearchServiceFactory elasticSearchServiceFactory)
    {
        Logger = logger;
        _rechtService = rechtService;
        _aktivitaetenSucheHelperFactoryService = aktivitaetenSucheHelperFactoryService;
        _elasticSearchServiceFactory = elasticSearchServiceFactory;
    }

    protected IAktivitaetenSucheHelperService SucheHelper => _sucheHelper ??= _aktivitaetenSucheHelperFactoryService.CreateSucheHelper();

    protected Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> FilterTypes => _filterTypes ??= LoadFilterTypes();

    protected async Task<bool> KannSuchenAsync(DtoSucheBase suche)
    {
        Logger.LogTrace("{Method} ({@suche})", nameof(KannSuchenAsync), suche);

        // Each regex match yields either a free term (group "begriff") or a field filter (groups
        // "feld" and "wert"). Matches whose group is empty are dropped from the matching list.
        var filter = VorgangSucheBase.SuchbegriffSplit.Matches(suche.Suchbegriff);
        var filterBegriff = filter.Where(m => m.Groups.ContainsKey("begriff") && m.Groups["begriff"].Value != string.Empty)
                            .Select(m => m.Groups["begriff"].Value).ToArray();
        // Filter types are lowercased here because the keys in FilterTypes are all lowercase.
        var filterFelder = filter.Where(m => m.Groups.ContainsKey("feld") && m.Groups["feld"].Value != string.Empty)
                            .Select(m => new DtoVorgangSucheFilter
                            {
                                Type = m.Groups["feld"].Value.ToLower(),
                                Wert = m.Groups["wert"].Value
                            }).ToArray();

        // These assignments happen before validation, so a rejected search still leaves its parsed
        // terms and filters on the object.
        suche.Begriffe = filterBegriff;
        suche.Filter = filterFelder;

        // One unknown filter type rejects the whole search. For example, a filter of type "plz" is
        // rejected while Elasticsearch is active, because that key is only added when it is
        // inactive.
        if (string.IsNullOrWhiteSpace(suche.Suchbegriff) || suche.Filter.Any(f => !FilterTypes.ContainsKey(f.Type))) return false;

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenSuche);
        // The right check comes last, so it is loaded only for searches that passed validation.
        return recht.Level >= RechtLevel.Lesen;
    }

    /// <summary>
    /// Each expression takes an activity and the filter value. Keys ending in "ges" compare for
    /// equality, while their shorter forms match substrings. "aid" turns the id into a string
    /// through concatenation with an empty string, so "42" matches id 42 exactly.
    /// </summary>
    private Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> LoadFilterTypes()
    {
        Logger.LogTrace("{Method} ()", nameof(LoadFilterTypes));

        Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> types = new()
        {
            { "aid", (e, s) => e.AktivitaetenId + "" == s },
            { "betr", (e, s) => e.Betreff.Contains(s) },
            { "adr", (e, s) => e.AdrNrGes.Contains(s) },
            { "adrges", (e, s) => e.AdrNrGes == s },
            { "inf", (e, s) => e.Infos.Any(i => i.Info.Contains(s)) },
            { "vnr", (e, s) => e.VorgangsNr.Contains(s) || e.VorgangsNr2.Contains(s) },
            { "vnrges", (e, s) => e.VorgangsNr == s || e.VorgangsNr2 == s },
        };

        if (!_elasticSearchServiceFactory.IsElasticSearchAktivitaetenAktiv)
        {
            types.Add("name", (e, s) => e.Hauptadresse.Name.Contains(s) || e.Hauptadresse.Vorname.Contains(s) || e.Hauptadresse.Zusatz.Contains(s));
            types.Add("plz", (e, s) => e.Hauptadresse.Ort.PLZ.Contains(s));
            types.Add("ort", (e, s) => e.Hauptadresse.Ort.Ort.Contains(s));
            types.Add("art", (e, s) => e.Art.Art.Contains(s));
        }

        return types;
    }
}
