/*
 * Searches maintenance installations (WartungAnlage) for the special search and returns
 * DtoSpezialSucheErgebnisAnlage results under the Recht.WartungSpezialSucheAnlagen permission. The
 * base class receives that permission, a selector that fixes the installation kind to
 * Anlagenart.Wartung, and the installation-number selector. This class supplies the lookup type,
 * the category name, the term query and optional level filters. The filter map is built on the
 * first call, depends on a general setting, and is reused afterwards.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

/// <summary>
/// The installation-kind selector ignores its argument and returns Anlagenart.Wartung for every
/// row, whereas the order search reads the kind from each row.
/// </summary>
internal class WartungSpezialSucheAnlagenService(
    ILogger<WartungSpezialSucheAnlagenService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService,
    IGrunddatenService grunddatenService)
    : WartungSpezialSucheBase<WartungAnlage, DtoSpezialSucheErgebnisAnlage>(logger, ctx, mapperConfigurationFactory, rechtService, Recht.WartungSpezialSucheAnlagen, a => Anlagenart.Wartung, x => x.AnlagenNr)
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.Anlagen];

    /// <summary>
    /// Null until GetFilterTypesAsync first runs; after that it holds the same dictionary for the
    /// life of the instance, including when that dictionary stayed empty.
    /// </summary>
    private Dictionary<string, Expression<Func<WartungAnlage, string, bool>>> _filterTypes;

    protected override string BaueAlternativerKategorieName(DtoSpezialsuche suche)
    {
        return "Wartungsanlagen";
    }

    protected override async Task<Dictionary<string, Expression<Func<WartungAnlage, string, bool>>>> GetFilterTypesAsync()
    {
        // Later calls return the cached map, so the general setting is read only once per instance
        // and later changes to it are not picked up.
        if (_filterTypes != null)
        {
            return _filterTypes;
        }

        // The dictionary is stored in the field before the await, so it is cached even when no
        // filters are added below.
        _filterTypes = new Dictionary<string, Expression<Func<WartungAnlage, string, bool>>>();
        var allgemeinOptionen = (await grunddatenService.LoadAllgemeinAsync(["KWPINTERN"])).FirstOrDefault();
        // The two level filters are registered only when the KWPINTERN general setting reports
        // content at position 1; otherwise the caller gets an empty map.
        if (allgemeinOptionen.IsGrdInhaltSetAsync(1))
        {
            // 'sn=' needs a level whose Bezeichnung equals the value exactly, while 'sn' accepts
            // any level whose Bezeichnung contains it; for example, value "04" matches level
            // "A04B" only through 'sn'.
            _filterTypes.Add("sn=", (w, s) => w.Ebenen.Any(e => string.Equals(e.Bezeichnung, s)));
            _filterTypes.Add("sn", (w, s) => w.Ebenen.Any(e => e.Bezeichnung.Contains(s)));
        }

        return _filterTypes;
    }

    protected override IQueryable<WartungAnlage> BaueAbfrageAsync(IQueryable<WartungAnlage> query, DtoSpezialsuche suche)
    {
        // Each term adds its own Where, so every term must match (AND), while a single term may
        // match any listed field by prefix (OR). For example, terms ["HM", "Berlin"] keep an
        // installation whose Hausmeister abbreviation starts with "HM" and whose AnlagenOrt starts
        // with "Berlin". With no terms, the query is returned unchanged.
        return suche.Begriffe.Aggregate(query,
            (current, term) =>
                current.Where(a =>
                    a.AnlagenNr.StartsWith(term)
                    || a.AdresseAnlageKuerzel.StartsWith(term)
                    || a.AdresseEigentuemerKuerzel.StartsWith(term)
                    || a.AdresseMieterKuerzel.StartsWith(term)
                    || a.AdresseHausverwalterKuerzel.StartsWith(term)
                    || a.AdresseHausmeisterKuerzel.StartsWith(term)
                    || a.AdressePaechterKuerzel.StartsWith(term)
                    || a.AdresseRechnungKuerzel.StartsWith(term)
                    || a.Bezeichnung.StartsWith(term)
                    || a.AnlagenOrt.StartsWith(term)
                    || a.Selekt.StartsWith(term)
                    || a.InfoText.StartsWith(term)
                    || a.Monteur.StartsWith(term)
                    || a.Bemerkung.StartsWith(term)
                    || a.Abteilung.Bezeichnung.StartsWith(term)
                    || a.Brennstoffart.StartsWith(term)
                    || a.Benutzerfeld1.StartsWith(term)
                    || a.Benutzerfeld2.StartsWith(term)
                    || a.Benutzerfeld3.StartsWith(term)
                    || a.Benutzerfeld4.StartsWith(term)
                    || a.Benutzerfeld5.StartsWith(term)
                    || a.Benutzerfeld6.StartsWith(term)
                    || a.Benutzerfeld7.StartsWith(term)
                    || a.Benutzerfeld8.StartsWith(term)
                    || a.Benutzerfeld9.StartsWith(term)
                    || a.Benutzerfeld10.StartsWith(term)
                    || a.Benutzerfeld11.StartsWith(term)
                    || a.Benutzerfeld12.StartsWith(term)
                    || a.Benutzerfeld13.StartsWith(term)
                    || a.Benutzerfeld14.StartsWith(term)
                    || a.Benutzerfeld15.StartsWith(term)
                    || a.Benutzerfeld16.StartsWith(term)
                    || a.Benutzerfeld17.StartsWith(term)
                    || a.Benutzerfeld18.StartsWith(term)
                    || a.Benutzerfeld19.StartsWith(term)
                    || a.Benutzerfeld20.StartsWith(term)));
    }
}
