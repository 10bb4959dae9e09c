/*
 * Finds the highest existing number of one kind of record that matches a SQL LIKE pattern. The
 * public method picks the table and number column for the given kind, and the generic helper runs
 * the filtered, descending query. Ordering compares strings rather than numbers, so "A-9" ranks
 * above "A-10" unless numbers share a fixed width.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class NummernkreisPatternService : INummernkreisPatternService
    {
        private readonly ILogger<NummernkreisPatternService> _logger;
        private readonly IAlvedorContext _ctx;

        public NummernkreisPatternService(ILogger<NummernkreisPatternService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx = ctx;
        }

        public async Task<string> GetMaxKeyByPatternFromDatabaseAsync(VorgangsArt vorgangsart, string pattern)
        {
            // Logs the record kind and pattern at trace level before querying.
            _logger.LogTrace("{Method} ({vorgangsart}, {pattern})",nameof(GetMaxKeyByPatternFromDatabaseAsync), vorgangsart, pattern);
            switch (vorgangsart)
            {
                case VorgangsArt.Wartungsanlage:
                    // The pattern uses LIKE wildcards, so "WA-%" matches every number starting
                    // with "WA-".
                    return await GetMaxKeyFromDatabase(_ctx.WartungAnlagen, a=>EF.Functions.Like(a.AnlagenNr, pattern),a=>a.AnlagenNr).ConfigureAwait(false);
                case VorgangsArt.Wartungsgruppenanlage:
                    return await GetMaxKeyFromDatabase(_ctx.WartungGruppenanlagen, a=>EF.Functions.Like(a.AnlagenNr, pattern),a=>a.AnlagenNr).ConfigureAwait(false);
                case VorgangsArt.Wartungsrahmenanlage:
                    return await GetMaxKeyFromDatabase(_ctx.WartungRahmenanlagen, a=>EF.Functions.Like(a.AnlagenNr, pattern),a=>a.AnlagenNr).ConfigureAwait(false);
                case VorgangsArt.Wartungsauftrag:
                    return await GetMaxKeyFromDatabase(_ctx.WartAuftraege, a=>EF.Functions.Like(a.AnlagenNr, pattern),a=>a.AnlagenNr).ConfigureAwait(false);
                case VorgangsArt.Wartungsvertrag:
                    return await GetMaxKeyFromDatabase(_ctx.WartungVertraege, a=>EF.Functions.Like(a.VertragsNr, pattern),a=>a.VertragsNr).ConfigureAwait(false);
                default:
                    // An unhandled record kind throws instead of returning null.
                    throw new ArgumentOutOfRangeException(nameof(vorgangsart), vorgangsart, null);
            }
        }

        /// <summary>
        /// The same expression serves as sort key and projection. Returns null when no row matches
        /// the condition.
        /// </summary>
        private async Task<string> GetMaxKeyFromDatabase<T>(DbSet<T> dbSet, Expression<Func<T, bool>> condition, Expression<Func<T, string>> orderByClause) where T : class
        {
            // The whole chain is translated to one SQL query, so only the single top value is
            // fetched.
            return await dbSet
                .Where(condition)
                .OrderByDescending(orderByClause)
                .Select(orderByClause)
                .FirstOrDefaultAsync().ConfigureAwait(false);
        }
    }
}
