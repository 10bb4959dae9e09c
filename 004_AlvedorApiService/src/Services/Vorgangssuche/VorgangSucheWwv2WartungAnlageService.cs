/*
 * Searches maintenance installations (WartungAnlage) by free-text terms and loads them by
 * installation number, projecting each into DtoVorgangSucheErgebnisWartungAnlage. The shared base
 * class receives the right, key and label selectors and lookup type through the constructor, and
 * calls back into the overrides here for extra mapping rules, the query filter and the sort key.
 * BaueAbfrageAsync and LoadAsync both narrow their query with the address-access restriction from
 * the rights service, so search results and directly loaded keys obey the same visibility rules.
 * Mapping depends on the Bezugsziel, which decides whether reference number and type are filled.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// Passes the base class the Wartung_Allgemein right, selectors on AnlagenNr, Bezeichnung and
    /// AnlagenNr again, and a lookup-type lambda that returns Wartungsanlage for every entity
    /// regardless of its data.
    /// </summary>
    internal class VorgangSucheWwv2WartungAnlageService(ILogger<VorgangSucheWwv2WartungAnlageService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartungAnlage, DtoVorgangSucheErgebnisWartungAnlage, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Allgemein, a => a.AnlagenNr, a => a.Bezeichnung, a => a.AnlagenNr, _ => Enums.Vorgangssuche.LookupType.Wartungsanlage), IVorgangSucheWartungAnlageService, IVorgangLoadService
    {
        /// <summary>
        /// Only the Wartungsanlage lookup type is declared, matching the constant returned by the
        /// constructor lambda and the type passed to GetMappingConfiguration in LoadAsync.
        /// </summary>
        protected override Enums.Vorgangssuche.LookupType[] LookupTypes { get; } = [
            Enums.Vorgangssuche.LookupType.Wartungsanlage
        ];

        /// <summary>
        /// Registers no filter expressions, so no named filter key maps to a condition for this
        /// entity.
        /// </summary>
        protected override Dictionary<string, Expression<Func<WartungAnlage, string, bool>>> FilterTypes { get; } = [];

        /// <summary>
        /// Adds entity-specific rules to the projection; because ProjectTo translates these MapFrom
        /// expressions, they become part of the SQL rather than running in memory.
        /// </summary>
        protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungAnlage, DtoVorgangSucheErgebnisWartungAnlage> mappingExpression,
                                                           Enums.Vorgangssuche.Bezugsziel bezugsziel,
                                                           Enums.Vorgangssuche.LookupType lookupType)
        {
            // The three address members take AdrNrGes from the related address navigations, while
            // Anlagenart is the constant WEINTEAPP for every row, not read from the entity.
            mappingExpression
                .ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.AdresseRechnung.AdrNrGes))
                .ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.AdresseEigentuemer.AdrNrGes))
                .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(e => e.AdresseAnlage.AdrNrGes))
                .ForMember(dto => dto.Anlagenart, opt => opt.MapFrom(e => Anlagenart.WEINTEAPP))
                ;

            // Any Bezugsziel other than the two listed adds no rules here, so Bezugsnummer and
            // Bezugsart keep whatever the default mapping gives them.
            switch (bezugsziel)
            {
                // For activity references the installation number becomes the reference number,
                // with a fixed Bezugsart value cast from 2.
                case Enums.Vorgangssuche.Bezugsziel.Aktivitaet:
                    mappingExpression
                        .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)2));
                    break;
                // Archive references get exactly the same two member rules as the activity case.
                case Enums.Vorgangssuche.Bezugsziel.Archiv:
                    mappingExpression
                        .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)2));
                    break;
            }
        }

        /// <summary>
        /// Builds the search query from the user's terms, then applies the rights restriction last
        /// so it holds no matter which terms were entered.
        /// </summary>
        protected override async Task<IQueryable<WartungAnlage>> BaueAbfrageAsync(IQueryable<WartungAnlage> query, DtoVorgangSucheBase suche)
        {
            // Each term adds its own Where, so terms are combined with AND while the fields inside
            // one term are combined with OR. For terms "Meier" and "12", an installation matches
            // only if some listed field contains "Meier" and some field, possibly a different one,
            // contains "12". An empty term list leaves the query unchanged.
            query = suche.Begriffe.Aggregate(query,
                                             (current, term) =>
                                                 current.Where(w =>
                                                         w.AnlagenNr.Contains(term) ||
                                                         w.Bemerkung.Contains(term) ||
                                                         w.Bezeichnung.Contains(term) ||
                                                         w.AdresseAnlage.AdrNrGes.Contains(term) ||
                                                         w.AdresseAnlage.Name.Contains(term) ||
                                                         w.AdresseAnlage.Strasse.Contains(term) ||
                                                         w.AdresseAnlage.Zusatz.Contains(term) ||
                                                         w.AdresseEigentuemer.AdrNrGes.Contains(term) ||
                                                         w.AdresseEigentuemer.Name.Contains(term) ||
                                                         w.AdresseEigentuemer.Strasse.Contains(term) ||
                                                         w.AdresseEigentuemer.Zusatz.Contains(term) ||
                                                         w.AdresseMieter.AdrNrGes.Contains(term) ||
                                                         w.AdresseMieter.Name.Contains(term) ||
                                                         w.AdresseMieter.Strasse.Contains(term) ||
                                                         w.AdresseMieter.Zusatz.Contains(term) ||
                                                         w.AdresseHausverwalter.AdrNrGes.Contains(term) ||
                                                         w.AdresseHausverwalter.Name.Contains(term) ||
                                                         w.AdresseHausverwalter.Strasse.Contains(term) ||
                                                         w.AdresseHausverwalter.Zusatz.Contains(term) ||
                                                         w.AdresseHausmeister.AdrNrGes.Contains(term) ||
                                                         w.AdresseHausmeister.Name.Contains(term) ||
                                                         w.AdresseHausmeister.Strasse.Contains(term) ||
                                                         w.AdresseHausmeister.Zusatz.Contains(term) ||
                                                         w.AdressePaechter.AdrNrGes.Contains(term) ||
                                                         w.AdressePaechter.Name.Contains(term) ||
                                                         w.AdressePaechter.Strasse.Contains(term) ||
                                                         w.AdressePaechter.Zusatz.Contains(term) ||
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
                                                         w.AnlagenOrt.Contains(term) ||
                                                         w.Brennstoffart.Contains(term) ||
                                                         w.Selekt.Contains(term) ||
                                                         w.Monteur.Contains(term) ||
                                                         w.InfoText.Contains(term) ||
                                                         w.ZuProjNr.Contains(term) ||
                                                         w.Qualifikation.Contains(term) ||
                                                         w.Abteilung.Bezeichnung.Contains(term)
                                                 )
                                             );

            // The restriction is fetched on every call, so it reflects the current user's rights
            // at query time.
            var beschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungAnlage>();

            // A null result means no address restriction applies, and the query passes through
            // unfiltered.
            if (beschraenkung != null)
            {
                // Every restriction expression becomes a separate Where, so an installation must
                // satisfy all of them to stay in the result.
                query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            return query;
        }

        /// <summary>
        /// Sorts by installation number; LoadAsync applies this key in descending order.
        /// </summary>
        protected override Expression<Func<WartungAnlage, string>> SortKriterium => anlagen => anlagen.AnlagenNr;


        /// <summary>
        /// Loads installations whose AnlagenNr is in keys and projects them with the mapping for
        /// the given Bezugsziel, without any term search.
        /// </summary>
        public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Enums.Vorgangssuche.Bezugsziel bezugsziel)
        {
            Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);

            // Materialising the keys lets them be enumerated more than once and gives EF a
            // concrete list to translate into an IN condition.
            var keyList = keys.ToList();

            // An empty key list returns an empty result before any mapping configuration or
            // database work is done.
            if (!keyList.Any())
            {
                return [];
            }

            // The configuration includes CreateZusaetzlichesMapping, so reference number and type
            // depend on bezugsziel exactly as in search results.
            var configuration = GetMappingConfiguration(Enums.Vorgangssuche.LookupType.Wartungsanlage, bezugsziel);

            var query = AlvedorContext.WartungAnlagen.Where(r => keyList.Contains(r.AnlagenNr));
            // Applies the same address restriction as the search, so a known key does not bypass
            // access rules; restricted keys simply drop out of the result.
            var rechtBeschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungAnlage>();

            if (rechtBeschraenkung != null)
            {
                query = rechtBeschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            // Ordering and projection run in the database, and ToArrayAsync executes the query
            // once, returning the installations with the highest AnlagenNr first.
            return await query.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisWartungAnlage>(configuration).ToArrayAsync();
        }
    }
}
