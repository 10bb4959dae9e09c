/*
 * Prefix search over WartungGruppenanlage entities for the special search. The class plugs into
 * the generic WartungSpezialSucheBase through its constructor, which supplies the entity and
 * result DTO types, a permission value, a fixed installation kind and a key selector. On top of
 * that it declares the lookup type it serves, a constant category name and the filter step. The
 * filter step only composes an IQueryable from the search terms and never executes it, so the
 * query runs only when whoever receives it enumerates it.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

/// <summary>
/// The base receives Recht.GruppenAnlagenwesenKategorieModul, a selector that returns
/// Anlagenart.Gruppenanlage for every entity regardless of its data, and AnlagenNr as the key
/// selector; the other four arguments are the injected dependencies passed straight through.
/// </summary>
internal class WartungSpezialSucheGruppenanlagenService(
    ILogger<WartungSpezialSucheGruppenanlagenService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService) : WartungSpezialSucheBase<WartungGruppenanlage, DtoSpezialSucheErgebnisAnlage>(logger, ctx, mapperConfigurationFactory, rechtService, Recht.GruppenAnlagenwesenKategorieModul, _ => Anlagenart.Gruppenanlage, x => x.AnlagenNr)
{
    /// <summary>
    /// Gruppen is the only lookup type listed for this search.
    /// </summary>
    protected override LookupType[] LookupTypes { get; } = [LookupType.Gruppen];

    /// <summary>
    /// Returns the same constant name for every request; the suche argument is not read.
    /// </summary>
    protected override string BaueAlternativerKategorieName(DtoSpezialsuche suche)
    {
        return "Gruppenanlagen";
    }

    /// <summary>
    /// Builds the filter without running it: the incoming query is narrowed and handed back still
    /// deferred.
    /// </summary>
    protected override IQueryable<WartungGruppenanlage> BaueAbfrageAsync(IQueryable<WartungGruppenanlage> query, DtoSpezialsuche suche)
    {
        // Each term in Begriffe adds one more Where, so terms combine with AND while the 35
        // columns checked for one term combine with OR. Example: Begriffe ["Mü", "12"] keeps a row
        // only if some column starts with "Mü" and some column, possibly a different one, starts
        // with "12". An empty Begriffe returns the query unchanged, so nothing is filtered.
        // Matching is by prefix only, so "ller" does not find "Müller". Abteilung.Bezeichnung is
        // reached through a navigation property.
        return suche.Begriffe.Aggregate(query, (current, term) => current.Where(g => g.AnlagenNr.StartsWith(term)
                                                                                     || g.AdresseAnlageKuerzel.StartsWith(term)
                                                                                     || g.AdresseEigentuemerKuerzel.StartsWith(term)
                                                                                     || g.AdresseMieterKuerzel.StartsWith(term)
                                                                                     || g.AdresseHausverwalterKuerzel.StartsWith(term)
                                                                                     || g.AdresseHausmeisterKuerzel.StartsWith(term)
                                                                                     || g.AdressePaechterKuerzel.StartsWith(term)
                                                                                     || g.AdresseRechnungKuerzel.StartsWith(term)
                                                                                     || g.Bezeichnung.StartsWith(term)
                                                                                     || g.AnlagenOrt.StartsWith(term)
                                                                                     || g.Selekt.StartsWith(term)
                                                                                     || g.InfoText.StartsWith(term)
                                                                                     || g.Monteur.StartsWith(term)
                                                                                     || g.Bemerkung.StartsWith(term)
                                                                                     || g.Abteilung.Bezeichnung.StartsWith(term)
                                                                                     || g.Benutzerfeld1.StartsWith(term)
                                                                                     || g.Benutzerfeld2.StartsWith(term)
                                                                                     || g.Benutzerfeld3.StartsWith(term)
                                                                                     || g.Benutzerfeld4.StartsWith(term)
                                                                                     || g.Benutzerfeld5.StartsWith(term)
                                                                                     || g.Benutzerfeld6.StartsWith(term)
                                                                                     || g.Benutzerfeld7.StartsWith(term)
                                                                                     || g.Benutzerfeld8.StartsWith(term)
                                                                                     || g.Benutzerfeld9.StartsWith(term)
                                                                                     || g.Benutzerfeld10.StartsWith(term)
                                                                                     || g.Benutzerfeld11.StartsWith(term)
                                                                                     || g.Benutzerfeld12.StartsWith(term)
                                                                                     || g.Benutzerfeld13.StartsWith(term)
                                                                                     || g.Benutzerfeld14.StartsWith(term)
                                                                                     || g.Benutzerfeld15.StartsWith(term)
                                                                                     || g.Benutzerfeld16.StartsWith(term)
                                                                                     || g.Benutzerfeld17.StartsWith(term)
                                                                                     || g.Benutzerfeld18.StartsWith(term)
                                                                                     || g.Benutzerfeld19.StartsWith(term)
                                                                                     || g.Benutzerfeld20.StartsWith(term)));
    }
}
