/*
 * Searches and loads maintenance frame systems (WartungRahmenanlage) and projects them into search
 * result DTOs through AutoMapper's ProjectTo. The base class receives the required right
 * Wartung_Allgemein, selectors for key, description and sort (all on AnlagenNr or Bezeichnung) and
 * a lookup type that is always Wartungsrahmenanlage. This class adds extra mapped members per
 * Bezugsziel, the free-text query and loading by keys. Both the search query and LoadAsync apply
 * the address access restrictions from the right service after their own filter, so results from
 * either path pass through the same restrictions.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System.ComponentModel;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

/// <summary>
/// Service zum Suchen von RahmenAnlagen als Ganzes
/// </summary>
[Description("Wartung.RahmenAnlagen")]
internal class VorgangSucheWwv2WartungRahmenService(ILogger<VorgangSucheWwv2WartungRahmenService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartungRahmenanlage, DtoVorgangSucheErgebnisWartungAnlage, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Allgemein, a => a.AnlagenNr, a => a.Bezeichnung, a => a.AnlagenNr, _ => LookupType.Wartungsrahmenanlage), IVorgangSucheWartungRahmenAnlageService, IVorgangLoadService
{
    /// <summary>
    /// Erlaubte <see cref="LookupType"/>s
    /// </summary>
    protected override LookupType[] LookupTypes { get; } = { LookupType.Wartungsrahmenanlage };

    /// <summary>
    /// Erlaubte <see cref="FilterType"/>s
    /// </summary>
    protected override Dictionary<string, Expression<Func<WartungRahmenanlage, string, bool>>> FilterTypes { get; } = new Dictionary<string, Expression<Func<WartungRahmenanlage, string, bool>>>();

    /// <summary>
    /// Erstellt zusätzliches Mapping
    /// </summary>
    /// <param name="mappingExpression">Generisches <see cref="IMappingExpression{TSource,TDestination}"/></param>
    /// <param name="bezugsziel">Bezugsziel</param>
    /// <param name="lookupType">Suchkategorie</param>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungRahmenanlage, DtoVorgangSucheErgebnisWartungAnlage> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        // Both address members take only the AdrNrGes of the related address entities, so
        // ProjectTo reads them through the navigations in the generated query instead of loading
        // whole address entities.
        mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt =>
                                        {
                                            opt.MapFrom(entity => entity.AdresseRechnung.AdrNrGes);
                                        })
                         .ForMember(dto => dto.EigentuemerAdresse, opt =>
                                          {
                                              opt.MapFrom(entity => entity.AdresseEigentuemer.AdrNrGes);
                                          })
                         .ForMember(dto => dto.Anlagenart, opt =>
                                       {
                                           // Every projected row gets the constant Alarmanlage
                                           // here, whatever the actual entity holds.
                                           opt.MapFrom(e => Anlagenart.Alarmanlage); // Nicht möglich, SQL-Statement wird verändert
                                       });
        // Aktivitaet and Archiv add identical mappings for Bezugsnummer and Bezugsart. Any other
        // Bezugsziel leaves these two members without a mapping from this method.
        switch (bezugsziel)
        {
            case Bezugsziel.Aktivitaet:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt =>
                                                  {
                                                      opt.MapFrom(entity => entity.AnlagenNr);
                                                  })
                                 .ForMember(dto => dto.Bezugsart, opt =>
                                                {
                                                    // The enum value is cast to int, so the DTO receives
                                                    // the numeric value of Bezugsart.RahmenAnlage for
                                                    // every row.
                                                    opt.MapFrom(e => (int)Bezugsart.RahmenAnlage);
                                                });
                break;
            case Bezugsziel.Archiv:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt =>
                                                  {
                                                      opt.MapFrom(entity => entity.AnlagenNr);
                                                  })
                                 .ForMember(dto => dto.Bezugsart, opt =>
                                                {
                                                    opt.MapFrom(entity => (int)Bezugsart.RahmenAnlage);
                                                });
                break;
        }
    }

    /// <summary>
    /// Each search term adds its own Where, so terms combine with AND while one term may match any
    /// of the listed columns. For example, with terms "A12" and "Meyer", a row whose AnlagenNr
    /// contains "A12" and whose owner name contains "Meyer" is kept, while a row matching only one
    /// term is dropped. With no terms the query stays unfiltered apart from the access
    /// restrictions.
    /// </summary>
    protected override async Task<IQueryable<WartungRahmenanlage>> BaueAbfrageAsync(IQueryable<WartungRahmenanlage> query, DtoVorgangSucheBase suche)
    {
        query = suche.Begriffe.Aggregate(query, (current, term) =>
                                                    current.Where(w => w.AnlagenNr.Contains(term) ||
                                                                       w.Bemerkung.Contains(term) ||
                                                                       w.Bezeichnung.Contains(term) ||
                                                                       w.AdresseEigentuemer.AdrNrGes.Contains(term) ||
                                                                       w.AdresseEigentuemer.Name.Contains(term) ||
                                                                       w.AdresseEigentuemer.Strasse.Contains(term) ||
                                                                       w.AdresseEigentuemer.Zusatz.Contains(term) ||
                                                                       w.AdresseRechnung.AdrNrGes.Contains(term) ||
                                                                       w.AdresseRechnung.Name.Contains(term) ||
                                                                       w.AdresseRechnung.Strasse.Contains(term) ||
                                                                       w.AdresseRechnung.Zusatz.Contains(term) ||
                                                                       w.Benutzerfeld1.Contains(term) ||
                                                                       w.Benutzerfeld2.Contains(term) ||
                                                                       w.Benutzerfeld3.Contains(term) ||
                                                                       w.Benutzerfeld4.Contains(term) ||
                                                                       w.Benutzerfeld5.Contains(term) ||
                                                                       w.Benutzerfeld6.Contains(term) ||
                                                                       w.Benutzerfeld7.Contains(term) ||
                                                                       w.Benutzerfeld8.Contains(term) ||
                                                                       w.Benutzerfeld9.Contains(term) ||
                                                                       w.Benutzerfeld10.Contains(term) ||
                                                                       w.Selekt.Contains(term) ||
                                                                       w.Monteur.Contains(term) ||
                                                                       w.InfoText.Contains(term) ||
                                                                       w.ZuProjNr.Contains(term) ||
                                                                       w.Abteilung.Bezeichnung.Contains(term)));
        // A null result means no address restriction applies. Otherwise each returned expression
        // is appended as a separate Where, so a row must satisfy all of them.
        var beschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungRahmenanlage>();
        if (beschraenkung != null)
        {
            query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return query;
    }

    /// <summary>
    /// Sorting uses the same key as the base class selectors. LoadAsync applies it in descending
    /// order.
    /// </summary>
    protected override Expression<Func<WartungRahmenanlage, string>> SortKriterium => anlagen => anlagen.AnlagenNr;

    #region LoadService
    /// <summary>
    /// Lädt (Liste von) Dtos, die zu den Schlüsseln gehören, im angegebenen <see cref="Bezugsziel"/>
    /// </summary>
    /// <param name="keys">Schlüssel</param>
    /// <param name="bezugsziel">Bezugsziele</param>
    /// <returns>Geladene <see cref="DtoVorgangSucheErgebnisBase"/></returns>
    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
    {
        // Trace logging of the method name and both arguments, passed as structured log
        // parameters.
        Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);
        // The keys are materialized once, so the caller's enumerable is enumerated a single time
        // and the list can be used in the query's Contains check.
        var keyList = keys.ToList();
        // An empty key list returns at once, without a mapping lookup, a rights query or a
        // database round trip.
        if (!keyList.Any())
        {
            return Array.Empty<DtoVorgangSucheErgebnisBase>();
        }
        // The mapping configuration is chosen by lookup type and Bezugsziel, so Bezugsnummer and
        // Bezugsart depend on the Bezugsziel passed in.
        var configuration = GetMappingConfiguration(LookupType.Wartungsrahmenanlage, bezugsziel);
        // Keys without a matching AnlagenNr simply produce no row. A key listed twice still yields
        // each matching entity only once, because the filter tests membership.
        var query = AlvedorContext.WartungRahmenanlagen.Where(r => keyList.Contains(r.AnlagenNr));
        // The same restrictions as in the search are applied, so loading by key cannot return rows
        // the search would hide.
        var beschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungRahmenanlage>();
        if (beschraenkung != null)
        {
            query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }
        // The projection runs as part of the database query, and the array of
        // DtoVorgangSucheErgebnisWartungAnlage is returned as the base DTO type, ordered by
        // descending AnlagenNr.
        return await query.OrderByDescending(SortKriterium)
                          .ProjectTo<DtoVorgangSucheErgebnisWartungAnlage>(configuration)
                          .ToArrayAsync();
    }
    #endregion
}
