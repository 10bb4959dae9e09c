/*
 * Searches and loads maintenance installations (WartAnlagen) for the Vorgang search, using the
 * shared VorgangSucheBase workflow. The base receives the required right, the AnlagenNr and
 * Bezeichnung selectors and a fixed Wartungsanlage lookup type. BaueAbfrageAsync narrows a query
 * by free-text terms and then by the caller's address-access restrictions. LoadAsync fetches
 * installations by number, applies the same restrictions and projects them with the mapping
 * configuration from the base, which CreateZusaetzlichesMapping supplements.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// Every entity maps to LookupType.Wartungsanlage regardless of its data, and AnlagenNr is
    /// passed twice, once as key selector and once in the third selector position.
    /// </summary>
    internal class VorgangSucheWartungAnlageService(ILogger<VorgangSucheWartungAnlageService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartAnlagen, DtoVorgangSucheErgebnisWartungAnlage, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Allgemein, a => a.AnlagenNr, a => a.Bezeichnung, a => a.AnlagenNr, _ => LookupType.Wartungsanlage), IVorgangSucheWartungAnlageService, IVorgangLoadService
    {
        protected override LookupType[] LookupTypes { get; } = [LookupType.Wartungsanlage];
        /// <summary>
        /// Empty, so this search defines no named filter types.
        /// </summary>
        protected override Dictionary<string, Expression<Func<WartAnlagen, string, bool>>> FilterTypes { get; } = new()
        {

        };

        protected override void CreateZusaetzlichesMapping(IMappingExpression<WartAnlagen, DtoVorgangSucheErgebnisWartungAnlage> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        {
            // The DTO address members take entity properties with different names, and Anlagenart
            // is the constant Heizung for every installation, not a value read from the entity.
            _ = mappingExpression
                .ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.RechnungsAdr))
                .ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.EigentuemerAdr))
                .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(e => e.AnlagenAdr))
                .ForMember(dto => dto.Anlagenart, opt => opt.MapFrom(e => Anlagenart.Heizung))
            ;

            // Aktivitaet and Archiv get identical Bezugsnummer/Bezugsart mappings; any other
            // Bezugsziel leaves those two members without a mapping from this method.
            switch (bezugsziel)
            {
                case Bezugsziel.Aktivitaet:
                    _ = mappingExpression
                        .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Anlage))
                    ;
                    break;

                case Bezugsziel.Archiv:
                    _ = mappingExpression
                        .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Anlage))
                    ;
                    break;
            }
        }

        protected override async Task<IQueryable<WartAnlagen>> BaueAbfrageAsync(IQueryable<WartAnlagen> query, DtoVorgangSucheBase suche)
        {
            // Each term adds its own Where, so a row must match every term, while within one term
            // any listed field may match. For the terms "Müller" and "Kessel", an installation
            // passes only if one field contains "Müller" and some field (the same or another)
            // contains "Kessel". An empty Begriffe leaves the query unchanged.
            query = suche.Begriffe.Aggregate(query, (current, term) => current.Where(w =>
                 w.AnlagenNr.Contains(term) || w.Bemerkungen.Contains(term) || w.Bezeichnung.Contains(term) ||
                                w.AnlagenAdresse.AdrNrGes.Contains(term) || w.AnlagenAdresse.Name.Contains(term) || w.AnlagenAdresse.Strasse.Contains(term) || w.AnlagenAdresse.Zusatz.Contains(term) ||
                                w.EigentuemerAdresse.AdrNrGes.Contains(term) || w.EigentuemerAdresse.Name.Contains(term) || w.EigentuemerAdresse.Strasse.Contains(term) || w.EigentuemerAdresse.Zusatz.Contains(term) ||
                                w.MieterAdresse.AdrNrGes.Contains(term) || w.MieterAdresse.Name.Contains(term) || w.MieterAdresse.Strasse.Contains(term) || w.MieterAdresse.Zusatz.Contains(term) ||
                                w.HausverwalterAdresse.AdrNrGes.Contains(term) || w.HausverwalterAdresse.Name.Contains(term) || w.HausverwalterAdresse.Strasse.Contains(term) || w.HausverwalterAdresse.Zusatz.Contains(term) ||
                                w.HausmeisterAdresse.AdrNrGes.Contains(term) || w.HausmeisterAdresse.Name.Contains(term) || w.HausmeisterAdresse.Strasse.Contains(term) || w.HausmeisterAdresse.Zusatz.Contains(term) ||
                                w.PaechterAdresse.AdrNrGes.Contains(term) || w.PaechterAdresse.Name.Contains(term) || w.PaechterAdresse.Strasse.Contains(term) || w.PaechterAdresse.Zusatz.Contains(term) ||
                                w.RechnungsAdresse.AdrNrGes.Contains(term) || w.RechnungsAdresse.Name.Contains(term) || w.RechnungsAdresse.Strasse.Contains(term) || w.RechnungsAdresse.Zusatz.Contains(term) ||
                                w.BenutzerFeld1.Contains(term) || w.BenutzerFeld2.Contains(term) || w.BenutzerFeld3.Contains(term) || w.BenutzerFeld4.Contains(term) || w.BenutzerFeld5.Contains(term) || w.BenutzerFeld6.Contains(term) || w.BenutzerFeld7.Contains(term) || w.BenutzerFeld8.Contains(term) || w.BenutzerFeld9.Contains(term) || w.BenutzerFeld10.Contains(term) ||
                                w.AnlagenOrt.Contains(term) || w.Brennstoffart.Contains(term) || w.Selekt.Contains(term) || w.Monteur.Contains(term) || w.InfoText.Contains(term) ||
                                w.ZuProjNr.Contains(term) || w.Qualifikation.Contains(term) || w.Abteilung.Bezeichnung.Contains(term)
                                ));

            // Applied after the term filters so search results never include installations outside
            // the caller's permitted addresses.
            var beschraenkungen = await RechtService.ErzeugeBeschraenkterWartAnlageAdresszugriffAsync();


            // A null result adds no restriction; otherwise each returned expression becomes a
            // separate Where, so all must hold.
            if (beschraenkungen != null)
            {
                query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            return query;
        }

        /// <summary>
        /// Also used by LoadAsync, which sorts descending by it.
        /// </summary>
        protected override Expression<Func<WartAnlagen, string>> SortKriterium => anlagen => anlagen.AnlagenNr;

        /// <summary>
        /// Returns the installations whose AnlagenNr is among keys, restricted and projected like
        /// search results. Keys with no matching or permitted row are silently absent.
        /// </summary>
        public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
        {
            Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);

            // Materialised once so the emptiness check and the Contains translation enumerate keys
            // only a single time.
            var keyList = keys.ToList();

            if (keyList.Count == 0)
            {
                // Returns before any mapping lookup, rights query or database access.
                return [];
            }

            var configuration = GetMappingConfiguration(LookupType.Wartungsanlage, bezugsziel);

            // The Contains on a local list becomes an IN condition on AnlagenNr; duplicate keys do
            // not duplicate rows.
            var query = AlvedorContext.WartAnlagen.Where(r => keyList.Contains(r.AnlagenNr));

            // Same restriction step as in BaueAbfrageAsync, so loading by key cannot bypass the
            // caller's address access.
            var beschraenkungen = await RechtService.ErzeugeBeschraenkterWartAnlageAdresszugriffAsync();


            if (beschraenkungen != null)
            {
                query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            // Ordering and ProjectTo are part of the query, so only the DTO columns are selected
            // and the array is filled in AnlagenNr order from highest to lowest.
            return await query.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisWartungAnlage>(configuration).ToArrayAsync();
        }
    }
}
