/*
 * Determines which LogFirmen rows a login abbreviation may access and whether the table holds any
 * rows at all, and caches both answers in IMemoryCache through the CreateAutoRefreshAsync
 * extension. Each cache loader opens its own scoped database context from the service-provider
 * factory and disposes it once the query finishes. The per-user lookup has three outcomes: a
 * non-empty set of allowed entries, an empty set when rows exist but none is assigned to the user,
 * or null when the table is empty. It decides between the last two by calling GetAnyFirmenAsync.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class MandantHelper : IMandantHelper
    {
        #region Fields

        private readonly ILogger<MandantHelper> _logger;
        private readonly IMemoryCache _memoryCache;
        private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;

        #endregion

        #region Constructor

        public MandantHelper(
            ILogger<MandantHelper> logger,
            IMemoryCache             memoryCache,
            IAlvedorServiceProviderFactory serviceProviderFactory)
        {
            _logger                 = logger;
            _memoryCache            = memoryCache;
            _serviceProviderFactory = serviceProviderFactory;
        }
        #endregion

        #region Konstanten

        private const string MemoryCacheKey = nameof(MandantHelper);
        /// <summary>
        /// This refresh interval is passed to both CreateAutoRefreshAsync calls in this class.
        /// </summary>
        private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

        #endregion

        #region Allgemein

        /// <inheritdoc/>
        public async Task<HashSet<DtoMandant>> GetFuerBenutzerZulaessigeMandantenAsync(
            string anmeldekuerzel)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel})", 
                nameof(GetFuerBenutzerZulaessigeMandantenAsync), anmeldekuerzel);

            // The key joins the class name, the method name and the login, so each login gets its
            // own cache entry. For example, login ABC gives
            // "MandantHelperGetFuerBenutzerZulaessigeMandantenAsyncABC".
            var memoryCacheKey = MemoryCacheKey + nameof(GetFuerBenutzerZulaessigeMandantenAsync) + anmeldekuerzel;
            
            // versuche auf den Cache zuzugreifen, mit dem Aufruf zur erstmaligen Befüllung
            HashSet<DtoMandant> result = await _memoryCache.CreateAutoRefreshAsync(_logger,
                memoryCacheKey, async () =>
                {
                    // The loader does not use an injected context; it creates a new scope, and the
                    // using block disposes that scope after the query.
                    using (var serviceLocator = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var ctx))
                    {
                        //ist der Benutzer ADMIN, dann liefer ihm alle Firmen
                        var q = ctx.LogFirmen.Where(x =>
                            anmeldekuerzel == "ADMIN" || // Admin sieht alle Firmen
                            x.FirmenZugaenge.Any(z =>
                                z.Benutzer.Anmeldekuerzel == anmeldekuerzel // vorhandenen Benutzer abfragen
                            )
                        );

                        // Only the three projected columns are read, and Distinct is applied
                        // inside the query before the rows are materialized into the set.
                        var ret = await q.Select(x => new DtoMandant {
                                                             Bezeichnung = x.FirmenBezeichnung, 
                                                             Id = x.FirmenId, 
                                                             Kuerzel = x.FirmenKuerzel
                                                         })
                                         .Distinct()
                                         .ToArrayAsync();

                        return new HashSet<DtoMandant>(ret);
                    }
                }, MemoryCacheRefresh);

            // An empty set cannot tell "no assignment" apart from "no rows at all", so the cached
            // GetAnyFirmenAsync answer decides between returning an empty set and returning null.
            if (result.Count > 0)
                return result;

            else
            {
                if (await GetAnyFirmenAsync())
                    //wenn es Firmen gibt, der Benutzer aber keiner zugeordnet ist, dann wird eine leere Menge zurückgegeben
                    return new HashSet<DtoMandant>();

                //wenn es in der Tabelle Log_Firmen keine Datensätze gibt, dann wird null zurückgegeben
                else
                    return null;
            }
        }

        public async Task<bool> GetAnyFirmenAsync()
        {
            // The key is a compile-time constant without user data, so all callers share one
            // cached answer.
            const string memoryCacheKey = MemoryCacheKey + nameof(GetAnyFirmenAsync);

            // versuche auf den Cache zuzugreifen, mit dem Aufruf zur erstmaligen Befüllung
            bool result = (await _memoryCache.CreateAutoRefreshAsync(_logger,
                memoryCacheKey, async () =>
                {
                    using (var serviceLocator = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var ctx))
                    {
                        // The result is typed as bool? for the cache delegate. GetValueOrDefault
                        // on the awaited cache result turns a null into false.
                        bool? ret = await ctx.LogFirmen.AnyAsync();
                        return ret;
                    }
                }, MemoryCacheRefresh)).GetValueOrDefault();

            return result;
        }
        #endregion
    }
}
