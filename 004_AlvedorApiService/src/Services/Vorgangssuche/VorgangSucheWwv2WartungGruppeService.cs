/*
 * Searches and loads maintenance group installations (WartungGruppenanlage) on top of
 * VorgangSucheBase, which receives the Wartung_Allgemein permission and the key, label and sort
 * selectors through its constructor. BaueAbfrageAsync narrows a query by free-text terms and then
 * by the address-access restrictions from the rights service. LoadAsync fetches explicitly given
 * installation numbers, applies the same restrictions and projects the rows through the mapping
 * configuration for the requested Bezugsziel. CreateZusaetzlichesMapping adds the
 * installation-specific members to that projection, so search and load results share one DTO
 * shape.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// Vorgangssuche Wwv2 für Lookuptype Wartungsgruppenanlage
    /// </summary>
    internal class VorgangSucheWwv2WartungGruppeService(ILogger<VorgangSucheWwv2WartungGruppeService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartungGruppenanlage, DtoVorgangSucheErgebnisWartungAnlage,
        string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Allgemein, a => a.AnlagenNr, a => a.Bezeichnung, a => a.AnlagenNr, _ => LookupType.Wartungsgruppenanlage), IVorgangSucheWartungGruppenAnlageService, IVorgangLoadService
    {
        /// <summary>
        /// Only Wartungsgruppenanlage is served here, matching the constructor lambda that returns
        /// this type for every entity.
        /// </summary>
        protected override LookupType[] LookupTypes { get; } = { LookupType.Wartungsgruppenanlage };

        /// <summary>
        /// The dictionary is empty, so this lookup type defines no named filter expressions.
        /// </summary>
        protected override Dictionary<string, Expression<Func<WartungGruppenanlage, string, bool>>> FilterTypes { get; } = new()
        {
        };

        /// <summary>
        /// Erweiterung bzw Überschreiben des Grund-Mappings die ergänzenden Datenwerte von [DtoVorgangSucheErgebnisWartungAnlage]
        /// </summary>
        /// <param name="bezugsziel">Verwendung der Suche für angegebenes Bezugsziel</param>
        /// <param name="lookupType">Verwendung der Suche für angegebenes LookupType</param>
        protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungGruppenanlage, DtoVorgangSucheErgebnisWartungAnlage> mappingExpression, Bezugsziel bezugsziel,
            LookupType lookupType)
        {
            // The three address members take only the combined address number (AdrNrGes) of the
            // related address, not the name or street. Anlagenart is a constant, GruppenanlageTec,
            // for every row regardless of entity data.
            mappingExpression.ForMember(dto => dto.Rechnungsadresse,
                    opt => opt.MapFrom(entity => entity.AdresseRechnung.AdrNrGes))
                .ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.AdresseEigentuemer.AdrNrGes))
                .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(e => e.AdresseAnlage.AdrNrGes))
                .ForMember(dto => dto.Anlagenart, opt => opt.MapFrom(e => Anlagenart.GruppenanlageTec));
            // Only the Aktivitaet and Archiv targets set Bezugsnummer and Bezugsart here; for any
            // other Bezugsziel those two members stay as the base mapping defines them.
            switch (bezugsziel)
            {
                // The Bezugsart enum is cast to int because the DTO member holds the numeric
                // value.
                case Bezugsziel.Aktivitaet:
                    mappingExpression
                        .ForMember(dto => dto.Bezugsnummer,
                            opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart,
                            opt => opt.MapFrom(entity => (int)Bezugsart.AktivitaetenAnlagen));
                    break;
                // Archiv maps exactly like Aktivitaet, including Bezugsart.AktivitaetenAnlagen, so
                // both targets produce identical reference data.
                case Bezugsziel.Archiv:
                    mappingExpression
                        .ForMember(dto => dto.Bezugsnummer,
                            opt => opt.MapFrom(entity => entity.AnlagenNr))
                        .ForMember(dto => dto.Bezugsart,
                            opt => opt.MapFrom(entity => (int)Bezugsart.AktivitaetenAnlagen));
                    break;
            }
        }

        /// <summary>
        /// Each term adds its own Where, so terms combine with AND while the fields inside one term
        /// combine with OR. For terms "Meier" and "Kessel" a row matches if "Meier" occurs in any
        /// listed field and "Kessel" in any listed field, possibly a different one. With no terms
        /// the query passes through unchanged.
        /// </summary>
        protected override async Task<IQueryable<WartungGruppenanlage>> BaueAbfrageAsync(IQueryable<WartungGruppenanlage> query, DtoVorgangSucheBase suche)
        {
            // The listed columns cover the installation itself, its seven related addresses
            // (number, name, street and Zusatz each), ten user fields and the department's label.
            // Because this is an IQueryable, Entity Framework translates the whole predicate into
            // the database query instead of evaluating it in memory.
            query = suche.Begriffe.Aggregate(query,
                (current, term) => current.Where(w => w.AnlagenNr.Contains(term) ||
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
                                                      w.Selekt.Contains(term) ||
                                                      w.Monteur.Contains(term) ||
                                                      w.InfoText.Contains(term) ||
                                                      w.ZuProjNr.Contains(term) ||
                                                      w.Qualifikation.Contains(term) ||
                                                      w.Abteilung.Bezeichnung.Contains(term))
            );
            // The restrictions are appended after the term filter as further Where clauses, so a
            // row must satisfy every restriction as well as every term. A null result means no
            // address restriction applies and the query is returned as filtered by terms only.
            var beschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungGruppenanlage>();
            if (beschraenkung != null)
                query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            return query;
        }

        /// <summary>
        /// The installation number is the sort key; LoadAsync also orders by it.
        /// </summary>
        protected override Expression<Func<WartungGruppenanlage, string>> SortKriterium => anlagen => anlagen.AnlagenNr;

        public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
        {
            // Trace logging records the call and its arguments.
            Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);
            // The keys are materialised once so that the empty check and the later Contains
            // translation read the same list rather than enumerating the caller's sequence twice.
            var keyList = keys.ToList();
            // An empty key list returns at once, before the rights service or the database is
            // queried.
            if (!keyList.Any())
                return Array.Empty<DtoVorgangSucheErgebnisBase>();
            // The configuration is built for Wartungsgruppenanlage and the given Bezugsziel, so
            // the target decides whether Bezugsnummer and Bezugsart are filled by
            // CreateZusaetzlichesMapping.
            var configuration = GetMappingConfiguration(LookupType.Wartungsgruppenanlage, bezugsziel);
            // Contains over an in-memory list becomes a database IN test on AnlagenNr; a key given
            // twice still yields each matching installation only once.
            var query = AlvedorContext.WartungGruppenanlagen.Where(r => keyList.Contains(r.AnlagenNr));
            // The same address restriction as in the search applies here, so keys the user may not
            // see are dropped without error and the result can hold fewer items than keys were
            // given.
            var beschraenkung = await RechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungGruppenanlage>();
            if (beschraenkung != null)
                query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            // ProjectTo moves the DTO mapping into the SQL select, and ToArrayAsync executes the
            // query. Rows come back with the highest installation number first.
            return await query.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisWartungAnlage>(configuration).ToArrayAsync();
        }
    }
}
