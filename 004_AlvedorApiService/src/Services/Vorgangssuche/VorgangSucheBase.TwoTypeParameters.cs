/*
 * Generic base for searches over one entity set. Subclasses supply the lookup types, named field
 * filters and a base query, while this class handles parsing, the permission check, filtering,
 * paging and projection. SearchAsync and CountAsync both call KannSuchenAsync first. It splits
 * Suchbegriff into terms and field filters, writes them back onto the search object, rejects
 * unknown filter fields and requires Lesen on the configured right. The private BaueAbfrageAsync
 * then applies the subclass query and the filters. SearchAsync projects a page to TResult, using
 * the configured expressions for number and designation, and CountAsync only counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Dto = Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <inheritdoc />
    internal abstract class VorgangSucheBase<TEntity, TResult> : IVorgangSucheService
        where TEntity : class
        where TResult : DtoVorgangSucheErgebnisBase
    {
        private readonly ILogger _logger;

        private readonly IAlvedorContext _ctx;

        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        /// <summary>
        /// This expression is mapped onto Vorgangsnummer in every search projection.
        /// _vorgangsbezeichnung below fills Vorgangsbezeichnung in the same way.
        /// </summary>
        private readonly Expression<Func<TEntity, string>> _vorgangsnummer;

        private readonly Expression<Func<TEntity, string>> _vorgangsbezeichnung;

        /// <summary>
        /// The granted level of this right decides whether both searching and counting are allowed.
        /// </summary>
        private readonly Dto.Recht.Recht _recht;

        /// <summary>
        /// Liefert die Typen die Suche ausgeführt wird.
        /// </summary>
        protected abstract LookupType[] LookupTypes { get; }

        /// <summary>
        /// Liefert die Feldtypen in denen die Suche ausgeführt werden kann.
        /// </summary>
        protected abstract Dictionary<string, Expression<Func<TEntity, string, bool>>> FilterTypes { get; }

        /// <summary>
        /// Baut die Abfrage für die Vorgangssuche
        /// </summary>
        /// <param name="query">Die auf die Vorgangssuche angepasste Tabelle.</param>
        /// <param name="suche">Der zur Suche zur Verfügung stehende Kriterienkatalog.</param>
        /// <returns>Eine <see cref="IQueryable{TEntity}"/>.</returns>
        protected abstract Task<IQueryable<TEntity>> BaueAbfrageAsync(IQueryable<TEntity> query, DtoVorgangSucheBase suche);

        /// <inheritdoc />
        protected VorgangSucheBase(
            ILogger logger,
            IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IRechtService rechtService,
            Dto.Recht.Recht recht,
            Expression<Func<TEntity, string>> vorgangsnummer,
            Expression<Func<TEntity, string>> vorgangsbezeichnung)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _vorgangsnummer = vorgangsnummer;
            _vorgangsbezeichnung = vorgangsbezeichnung;
            RechtService = rechtService;
            _recht = recht;
        }

        /// <summary>
        /// Service zur Abfrage auf Berechtigungen.
        /// </summary>
        protected IRechtService RechtService { get; }

        /// <summary>
        /// Gibt die Möglichkeit, das Mapping von der Datenbank auf das Ergebnisobjekt zu erweitern.
        /// </summary>
        /// <param name="mappingExpression"></param>
        protected virtual void CreateZusaetzlichesMapping(IMappingExpression<TEntity, TResult> mappingExpression)
        {
        }

        /// <summary>
        /// Erstellt einen alternativen Kategorienamen. Dieser wird jedoch nur verwendet,
        /// wenn der abfrageseitige in <see cref="DtoVorgangSuche.LookupType"/> nicht vorhanden ist.
        /// </summary>
        /// <param name="suche">Die Suche.</param>
        /// <returns>Ein neuer Kategorienamen oder <v>null</v>.</returns>
        protected virtual string BaueAlternativerKategorieName(DtoVorgangSucheAnzahl suche)
        {
            // The default of null means there is no alternative name. CountAsync writes this value
            // directly into Name.
            return null;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Dto.Vorgangssuche.DtoVorgangSucheErgebnisBase>> SearchAsync(Dto.Vorgangssuche.DtoVorgangSuche suche)
        {
            _logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);

            // An invalid or unauthorised search yields an empty result instead of an exception.
            if (!await KannSuchenAsync(suche).ConfigureAwait(false))
            {
                return Array.Empty<TResult>();
            }

            // The configuration is built per call. The two fixed members are mapped first, and the
            // map is then handed to CreateZusaetzlichesMapping so subclasses can add members.
            var provider = _mapperConfigurationFactory.Create(cfg => CreateZusaetzlichesMapping(cfg.CreateMap<TEntity, TResult>()
                    .ForMember(dto => dto.Vorgangsnummer, opt => opt.MapFrom(_vorgangsnummer))
                    .ForMember(dto => dto.Vorgangsbezeichnung, opt => opt.MapFrom(_vorgangsbezeichnung))));

            var query = await BaueAbfrageAsync(suche).ConfigureAwait(false);

            // Offset and Count page the query before projection, so only one page is read from the
            // database.
            return await query.Skip(suche.Offset).Take(suche.Count)
                .ProjectTo<TResult>(provider)
                .ToArrayAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche)
        {
            _logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);

            if (!await KannSuchenAsync(suche).ConfigureAwait(false))
            {
                // A rejected count returns an empty category with default values rather than
                // throwing.
                return new DtoVorgangSucheErgebnisKategorie();
            }

            var query = await BaueAbfrageAsync(suche).ConfigureAwait(false);

            return new DtoVorgangSucheErgebnisKategorie
            {
                Name = BaueAlternativerKategorieName(suche),
                Anzahl = await query.CountAsync().ConfigureAwait(false)
            };
        }

        /// <summary>
        /// These explicit interface members expose the abstract properties. FilterType publishes
        /// only the filter names, not their expressions.
        /// </summary>
        IEnumerable<LookupType> IVorgangSucheService.Type => LookupTypes;

        IEnumerable<string> IVorgangSucheService.FilterType => FilterTypes.Keys.AsEnumerable();

        private async Task<bool> KannSuchenAsync(DtoVorgangSucheBase suche)
        {
            var matches = VorgangSucheBase.SuchbegriffSplit.Matches(suche.Suchbegriff);

            // Begriffe and Filter are stored on the search object itself, so later query building
            // sees the parsed values. Matches whose group is empty are dropped.
            suche.Begriffe = matches.Where(m => m.Groups.ContainsKey("begriff") && m.Groups["begriff"].Value != string.Empty)
                .Select(m => m.Groups["begriff"].Value).ToArray();

            // Field names are lowercased, so they only match FilterTypes keys written in
            // lowercase. Values keep their original case.
            suche.Filter = matches.Where(m => m.Groups.ContainsKey("feld") && m.Groups["feld"].Value != string.Empty)
                .Select(m => new DtoVorgangSucheFilter { Type = m.Groups["feld"].Value.ToLower(), Wert = m.Groups["wert"].Value }).ToArray();

            // A single unknown field rejects the whole search. For example, a filter whose
            // lowercased field is not a key makes this return false.
            if (string.IsNullOrWhiteSpace(suche.Suchbegriff) || suche.Filter.Any(f => !FilterTypes.ContainsKey(f.Type)))
            {
                return false;
            }

            // Searching needs at least Lesen on the configured right.
            return await RechtService.LoadRechtByIdAsync(_recht).ConfigureAwait(false) is var grantedRecht && grantedRecht.Level >= Dto.Recht.Level.Lesen;
        }

        private async Task<IQueryable<TEntity>> BaueAbfrageAsync(DtoVorgangSucheBase suche)
        {
            // LinqKit's AsExpandable lets the Invoke calls inside the filter predicates be
            // expanded into translatable expressions.
            var query = await BaueAbfrageAsync(_ctx.Set<TEntity>().AsExpandable(), suche).ConfigureAwait(false);

            // Filters on the same field are ORed, and each field group adds its own Where, so the
            // groups are ANDed. For example, a:1, a:2 and b:3 yield (a matches 1 or 2) and (b
            // matches 3).
            foreach (var group in suche.Filter.GroupBy(f => f.Type))
            {
                // The builder starts empty, so the first Or becomes the predicate itself.
                ExpressionStarter<TEntity> predicate = PredicateBuilder.New<TEntity>();

                predicate = group.Aggregate(predicate,
                    (acc, f) =>
                    {
                        // The key exists because KannSuchenAsync rejected unknown fields before
                        // this method runs.
                        var filterExpression = FilterTypes[group.Key];
                        return acc.Or(entity => filterExpression.Invoke(entity, f.Wert));
                    });

                query = query.Where(predicate);
            }

            return query;
        }
    }
}
