/*
 * Prefix search over WartungRahmenanlage entities, built the same way as the Gruppenanlagen
 * search. The constructor hands the generic WartungSpezialSucheBase its entity and DTO types, a
 * permission value, a fixed installation kind and a key selector. The class then adds the lookup
 * type it serves, a constant category name and the filter step. The filter only composes an
 * IQueryable, so no database work happens here; it runs when the returned query is enumerated.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

/// <summary>
/// Passes the same permission value as the Gruppenanlagen service, a selector returning
/// Anlagenart.Rahmenanlage for every entity independent of its data, and AnlagenNr as the key
/// selector; the remaining arguments are the injected dependencies.
/// </summary>
internal class WartungSpezialSucheRahmenanlagenService(
    ILogger<WartungSpezialSucheRahmenanlagenService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService) : WartungSpezialSucheBase<WartungRahmenanlage, DtoSpezialSucheErgebnisAnlage>(logger, ctx, mapperConfigurationFactory, rechtService, Recht.GruppenAnlagenwesenKategorieModul, _ => Anlagenart.Rahmenanlage, x => x.AnlagenNr)
{
    /// <summary>
    /// Rahmen is the single lookup type listed for this search.
    /// </summary>
    protected override LookupType[] LookupTypes { get; } = [LookupType.Rahmen];

    /// <summary>
    /// Returns the same constant name for every request; the suche argument is not read.
    /// </summary>
    protected override string BaueAlternativerKategorieName(DtoSpezialsuche suche)
    {
        return "Rahmenanlagen";
    }

    /// <summary>
    /// Narrows the incoming query and returns it still deferred, without executing anything.
    /// </summary>
    protected override IQueryable<WartungRahmenanlage> BaueAbfrageAsync(IQueryable<WartungRahmenanlage> query, DtoSpezialsuche suche)
    {
        // Each term adds its own Where, so every term must match (AND) while any of the 29 columns
        // may satisfy a given term (OR). Example: Begriffe ["A1", "Nord"] keeps a row whose
        // AnlagenNr starts with "A1" and whose Bezeichnung starts with "Nord", but drops a row
        // matching only "A1". Unlike the Gruppenanlagen search, the Anlage, Mieter, Hausverwalter,
        // Hausmeister and Paechter address abbreviations and AnlagenOrt are not searched. An empty
        // Begriffe leaves the query unfiltered.
        return suche.Begriffe.Aggregate(query, (current, term) => current.Where(r => r.AnlagenNr.StartsWith(term)
                                                                                     || r.AdresseEigentuemerKuerzel.StartsWith(term)
                                                                                     || r.AdresseRechnungKuerzel.StartsWith(term)
                                                                                     || r.Bezeichnung.StartsWith(term)
                                                                                     || r.Selekt.StartsWith(term)
                                                                                     || r.InfoText.StartsWith(term)
                                                                                     || r.Monteur.StartsWith(term)
                                                                                     || r.Bemerkung.StartsWith(term)
                                                                                     || r.Abteilung.Bezeichnung.StartsWith(term)
                                                                                     || r.Benutzerfeld1.StartsWith(term)
                                                                                     || r.Benutzerfeld2.StartsWith(term)
                                                                                     || r.Benutzerfeld3.StartsWith(term)
                                                                                     || r.Benutzerfeld4.StartsWith(term)
                                                                                     || r.Benutzerfeld5.StartsWith(term)
                                                                                     || r.Benutzerfeld6.StartsWith(term)
                                                                                     || r.Benutzerfeld7.StartsWith(term)
                                                                                     || r.Benutzerfeld8.StartsWith(term)
                                                                                     || r.Benutzerfeld9.StartsWith(term)
                                                                                     || r.Benutzerfeld10.StartsWith(term)
                                                                                     || r.Benutzerfeld11.StartsWith(term)
                                                                                     || r.Benutzerfeld12.StartsWith(term)
                                                                                     || r.Benutzerfeld13.StartsWith(term)
                                                                                     || r.Benutzerfeld14.StartsWith(term)
                                                                                     || r.Benutzerfeld15.StartsWith(term)
                                                                                     || r.Benutzerfeld16.StartsWith(term)
                                                                                     || r.Benutzerfeld17.StartsWith(term)
                                                                                     || r.Benutzerfeld18.StartsWith(term)
                                                                                     || r.Benutzerfeld19.StartsWith(term)
                                                                                     || r.Benutzerfeld20.StartsWith(term)));
    }
}
