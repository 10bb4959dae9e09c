/*
 * Runs the activity search as database queries. BuildQueryAsync composes one query from the
 * current user's right, the free search words and the field filters, using filter expressions that
 * the caller passes in by filter type name. CountAktivitaetenAsync counts open and done activities
 * over that query. GetAktivitaetenIdsForSearchAsync narrows it by status and returns one page of
 * ids, newest id first. LinqKit expands the passed expressions into the SQL, so every filter must
 * be translatable by the database provider.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet.Suche
{
    /// <summary>
    /// Aktivitätensuche direkt in der Datenbank: jeder Suchbegriff muss zu einem der Filtertypen passen, jeder Filter (feld:wert) zu seinem Typ.
    /// Ohne Recht auf die Aktivitätenverwaltung anderer werden nur die eigenen Aktivitäten gefunden.
    /// </summary>
    internal class AktivitaetenSucheDirectSearchHelperService : AktivitaetenSucheHelperServiceBase, IAktivitaetenSucheDirectSearchHelperService
    {
        private readonly ILogger<AktivitaetenSucheDirectSearchHelperService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IRechtService _rechtService;
        private readonly IBenutzerContext _benutzerContext;

        public AktivitaetenSucheDirectSearchHelperService(ILogger<AktivitaetenSucheDirectSearchHelperService> logger, IAlvedorContext ctx, IRechtService rechtService, IBenutzerContext benutzerContext)
        {
            _logger = logger;
            _ctx = ctx;
            _rechtService = rechtService;
            _benutzerContext = benutzerContext;
        }

        /// <summary>
        /// Runs two COUNT queries over the same filtered query; every activity whose status is not
        /// Erledigt counts as open.
        /// </summary>
        public async Task<(int offen, int erledigt)> CountAktivitaetenAsync(Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes, DtoAktivitaetenverwaltungSuche suche)
        {
            _logger.LogTrace("{Method} ({filterTypes}, {@suche})", nameof(CountAktivitaetenAsync), filterTypes, suche);

            var query = await BuildQueryAsync(filterTypes, suche);
            var offen = await query.CountAsync(a => a.Status != AktivitaetStatus.Erledigt);
            var erledigt = await query.CountAsync(a => a.Status == AktivitaetStatus.Erledigt);
            return (offen, erledigt);
        }

        public async Task<(IEnumerable<int> aktivitaetenIds, Dictionary<int, double> sortingDictionary)> GetAktivitaetenIdsForSearchAsync(Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes, DtoAktivitaetenverwaltungSuche suche)
        {
            _logger.LogTrace("{Method} ({filterTypes}, {@suche})", nameof(GetAktivitaetenIdsForSearchAsync), filterTypes, suche);

            var query = await BuildQueryAsync(filterTypes, suche);
            // Any status filter type other than Offen and Erledigt leaves the status unfiltered.
            query = suche.Filtertyp switch
            {
                AktivitaetenverwaltungSucheStatusFiltertyp.Offen => query.Where(a => a.Status != AktivitaetStatus.Erledigt),
                AktivitaetenverwaltungSucheStatusFiltertyp.Erledigt => query.Where(a => a.Status == AktivitaetStatus.Erledigt),
                _ => query
            };

            // Paging runs on ids in descending order. For example, Offset 20 and Count 0 skip 20
            // ids and take MaximaleTreffer of the rest.
            var ids = await query.OrderByDescending(a => a.AktivitaetenId)
                .Skip(suche.Offset)
                .Take(suche.Count > 0 ? suche.Count : MaximaleTreffer)
                .Select(a => a.AktivitaetenId)
                .ToListAsync();

            // Die Datenbanksuche kennt keine Trefferwertung: der Aufrufer sortiert dann nach der Id.
            return (ids, null);
        }

        /// <summary>
        /// The right is loaded for each query, so a change to the user's right takes effect on the
        /// next search.
        /// </summary>
        private async Task<IQueryable<WflowAktivitaeten>> BuildQueryAsync(Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes, DtoAktivitaetenverwaltungSuche suche)
        {
            var recht = await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenverwaltung);
            var anmeldekuerzel = _benutzerContext.Anmeldekuerzel;

            // AsExpandable is what lets LinqKit replace the Invoke calls below with the bodies of
            // the filter expressions; without it, the query would fail to translate.
            var query = _ctx.WflowAktivitaeten.AsExpandable();
            // At level Kein or below, only activities owned by the current login name are
            // searched.
            if (recht.Level <= RechtLevel.Kein)
            {
                query = query.Where(a => a.EigentuemerId == anmeldekuerzel);
            }

            foreach (var begriff in suche.Begriffe ?? [])
            {
                // Starting from false, each filter type is OR-ed in, so a word must match at least
                // one type; with no filter types, every word matches nothing. Words are
                // AND-combined through the successive Where calls.
                var passt = PredicateBuilder.New<WflowAktivitaeten>(false);
                foreach (var filter in filterTypes.Values)
                {
                    passt = passt.Or(a => filter.Invoke(a, begriff));
                }
                query = query.Where(passt);
            }

            foreach (var filter in suche.Filter ?? [])
            {
                // Looks up the expression by the filter's type name; an unknown type throws
                // KeyNotFoundException.
                var ausdruck = filterTypes[filter.Type];
                // Copying the value into a local keeps the loop variable's object out of the
                // expression tree, leaving only the value as a parameter.
                var wert = filter.Wert;
                query = query.Where(a => ausdruck.Invoke(a, wert));
            }

            return query;
        }
    }
}
