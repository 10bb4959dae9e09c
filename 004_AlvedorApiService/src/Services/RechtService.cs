/*
 * Answers permission questions for the current user: the level held for each right, whether a
 * minimum level is met, and which projects and addresses the user may see. Both kinds of data come
 * from two cached dictionaries keyed by login short name. Each dictionary is built for all active
 * users in one pass over the database and handed to the memory cache with a 30-minute refresh
 * interval. Right lookups read the first dictionary, keep only the requested rights and fall back
 * to level None. Restriction lookups read the second and turn its wildcard patterns into EF Core
 * LIKE predicates or into one anchored regular expression.
 */
using AutoMapper;
using LinqKit;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services
{
    /// <summary>
    /// Holds no per-call state of its own; the current user comes from the injected
    /// IBenutzerContext, and all permission data lives in the shared memory cache under keys
    /// derived from MemoryCacheKey.
    /// </summary>
    internal class RechtService : IRechtService
    {
        /// <summary>
        /// Prefix for both cache keys; each loader appends its own method name, so the rights cache
        /// and the restriction cache never share an entry.
        /// </summary>
        private const string MemoryCacheKey = nameof(RechtService);

        /// <summary>
        /// Refresh interval passed to CreateAutoRefreshAsync for both caches.
        /// </summary>
        private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

        private readonly ILogger<RechtService> _logger;


        private readonly IBenutzerContext _benutzerContext;

        private readonly IMemoryCache _memoryCache;

        /// <summary>
        /// Supplies the root service provider from which each cache load creates its own scope,
        /// DbContext and IBenutzerService.
        /// </summary>
        private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;

        public RechtService(ILogger<RechtService> logger, IBenutzerContext benutzerContext, IMemoryCache memoryCache, IAlvedorServiceProviderFactory serviceProviderFactory)
        {
            _logger = logger;
            _benutzerContext = benutzerContext;
            _memoryCache = memoryCache;
            _serviceProviderFactory = serviceProviderFactory;
        }

        /// <summary>
        /// Never returns null: when the lookup yields nothing for the right, a DtoRecht with level
        /// None is built for it, so callers can always read Level.
        /// </summary>
        public async Task<DtoRecht> LoadRechtByIdAsync(Recht recht)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel}, {recht})", nameof(LoadRechtByIdAsync), _benutzerContext.Anmeldekuerzel, recht);

            // Goes through the params overload with a single element, so the answer comes from the
            // same cached dictionary as every other lookup.
            var res = (await LoadRechteByIdsAsync(recht)).FirstOrDefault();
            if (res == null)
            {
                res = new DtoRecht();

                res.Recht = recht;
                res.Level = RechtLevel.None;
            }

            return res;
        }

        /// <summary>
        /// Maps each requested right to its level as plain integers, e.g. a right with enum value 5
        /// held at a level whose value is 2 becomes the entry 5 → 2.
        /// </summary>
        public async Task<IDictionary<int, int>> LoadRechteAsync(Recht[] rechte)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel}, {rechte})", nameof(LoadRechteAsync), _benutzerContext.Anmeldekuerzel, rechte);

            // When the user is in the cache, each right appears once in the filtered list, so keys
            // are unique; when the user is missing, each requested right is echoed, and a right
            // passed twice makes ToDictionary throw on the duplicate key.
            return (await LoadRechteByIdsAsync(rechte)).ToDictionary(recht => (int)recht.Recht, recht => (int)recht.Level);
        }

        /// <summary>
        /// Resolves rights for the user in IBenutzerContext.Anmeldekuerzel; the cached list for a
        /// known user holds one entry per enum value, so every requested defined right comes back
        /// with its merged level.
        /// </summary>
        public async Task<IEnumerable<DtoRecht>> LoadRechteByIdsAsync(params Recht[] rechte)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel}, {rechte})", nameof(LoadRechteByIdsAsync), _benutzerContext.Anmeldekuerzel, rechte);

            // A user without a cache entry (for example inactive, or unknown to IBenutzerService)
            // gets level None for every requested right instead of an error.
            if (!(await LoadAllRechteForAllUsersAsync()).TryGetValue(_benutzerContext.Anmeldekuerzel, out var alleRechte))
            {
                return rechte.Select(r => new DtoRecht
                {
                    Recht = r,
                    Level = RechtLevel.None
                });
            }

            // Filters the user's full list rather than mapping the request, so requested values
            // that are not defined in the Recht enum are silently absent from the result.
            return alleRechte.Where(r => rechte.Contains(r.Recht));
        }

        /// <summary>
        /// Same lookup as the overload above, but for an explicitly given short name instead of the
        /// logged-in user; the trace still logs the logged-in user's short name.
        /// </summary>
        public async Task<IEnumerable<DtoRecht>> LoadRechteByIdsAsync(string abweichendesBenutzerkuerzel,
            params Recht[] rechte)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel}, {rechte})", nameof(LoadRechteByIdsAsync),
                _benutzerContext.Anmeldekuerzel, rechte);

            // An unknown short name yields level None for each requested right.
            if (!(await LoadAllRechteForAllUsersAsync()).TryGetValue(abweichendesBenutzerkuerzel,
                out var alleRechte))
            {
                return rechte.Select(r => new DtoRecht
                {
                    Recht = r,
                    Level = RechtLevel.None
                });
            }

            return alleRechte.Where(r => rechte.Contains(r.Recht));
        }

        /// <summary>
        /// Builds, or returns from cache, the merged rights of every active user; the cache entry
        /// is created lazily by the first lookup.
        /// </summary>
        private Task<Dictionary<string, IEnumerable<DtoRecht>>> LoadAllRechteForAllUsersAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAllRechteForAllUsersAsync));

            // The factory below runs only when CreateAutoRefreshAsync needs to (re)build the
            // entry; its result is a dictionary from short name to that user's complete rights
            // list.
            return _memoryCache.CreateAutoRefreshAsync(_logger, MemoryCacheKey + nameof(LoadAllRechteForAllUsersAsync), async () =>
            {
                var res = new Dictionary<string, IEnumerable<DtoRecht>>();

                // The scope owns the DbContext and the IBenutzerService used for this load and is
                // disposed when the factory finishes.
                using var scope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var dbContext);

                // All numeric values defined in the Recht enum; used both as the template list for
                // every user and to drop database rows whose right id is not defined.
                var rechteIds = Enum.GetValues(typeof(Recht)).Cast<int>().ToList();

                // The short name ADMIN is hard-wired to level Full on every right, independent of
                // any database rows.
                res.Add("ADMIN", rechteIds.Select(recht => new DtoRecht {Recht = (Recht)recht, Level = RechtLevel.Full}));

                var user =  (await scope.ServiceProvider.GetRequiredService<IBenutzerService>().LoadAllAktiveBenutzerAsync()).ToList();
                // ADMIN is skipped here so its hard-wired entry is neither overwritten nor added
                // twice, which would make Dictionary.Add throw.
                foreach (var benutzer in user.Where(u => u.Anmeldekuerzel != "ADMIN"))
                {
                    // Ids of the groups the user belongs to; group rows in LogRechte store the
                    // group id in BenutzerId.
                    var gruppenIds = benutzer.GruppenZugaenge.Select(g => g.Gruppe.Id);

                    // A row counts when it is a group right of one of the user's groups, or, only
                    // if the user has EigeneRechte set, a personal row (Gruppenrecht null or
                    // false) with the user's own id; rows with undefined right ids are dropped.
                    var eigeneBerechtigungen = await dbContext.LogRechte.Where(r => (gruppenIds.Contains(r.BenutzerId) && r.Gruppenrecht == true) || (benutzer.EigeneRechte == true && (r.Gruppenrecht.HasValue == false || r.Gruppenrecht == false) && r.BenutzerId == benutzer.Id)).Where(r => rechteIds.Contains(r.RechteId)).Select(r => new DtoRecht
                    {
                        Recht = (Recht)r.RechteId,
                        Level = (RechtLevel)r.Recht
                    }).OrderBy(r => r.Recht).ToListAsync();

                    // Rechte werden mit bisherigem Recht auf der Gruppe gerechnet
                    var rechteListe = new List<DtoRecht>(rechteIds.Count);
                    // Starts every user at level None for every defined right, so rights without
                    // any matching row still appear with None.
                    rechteListe.AddRange(rechteIds.Select(recht => new DtoRecht
                    {
                        Recht = (Recht)recht,
                        Level = RechtLevel.None
                    }));

                    foreach (var modulRecht in eigeneBerechtigungen)
                    {
                        // Because the list was seeded from the same rechteIds the query filtered
                        // on, a matching entry is always found here.
                        if (rechteListe.Any(br => br.Recht == modulRecht.Recht))
                        {
                            var bereitsVorhanden =
                                rechteListe.First(br => br.Recht == modulRecht.Recht);
                            // Keeps the highest level seen; e.g. a group row with level 1 and a
                            // personal row with level 2 for the same right give 2, whatever the
                            // order of rows.
                            if (bereitsVorhanden.Level < modulRecht.Level)
                            {
                                bereitsVorhanden.Level = modulRecht.Level;
                            }
                        }
                    }

                    // Add throws if two active users share a short name, which aborts the whole
                    // cache load.
                    res.Add(benutzer.Anmeldekuerzel, rechteListe);
                }

                return res;
            }, MemoryCacheRefresh);
        }

        /// <summary>
        /// Project-number patterns of the current user, in SQL LIKE syntax; an empty collection
        /// means no restriction.
        /// </summary>
        private Task<ICollection<string>> LoadBeschraenkterProjektzugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadBeschraenkterProjektzugriffAsync));

            return LoadBeschraenkterZugriffAsync(BeschraenkungsTyp.Projektnr);
        }

        /// <summary>
        /// Address patterns of the current user, in SQL LIKE syntax; an empty collection means no
        /// restriction.
        /// </summary>
        public Task<ICollection<string>> LoadBeschraenkterAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadBeschraenkterAdresszugriffAsync));

            return LoadBeschraenkterZugriffAsync(BeschraenkungsTyp.Adressnr);
        }

        /// <summary>
        /// Looks up the current user, then the requested restriction type; a missing user or a type
        /// without rows both yield a new empty list.
        /// </summary>
        private async Task<ICollection<string>> LoadBeschraenkterZugriffAsync(BeschraenkungsTyp beschraenkungsTyp)
        {
            _logger.LogTrace("{Method} ({beschraenkungsTyp})", nameof(LoadBeschraenkterProjektzugriffAsync),
                beschraenkungsTyp);

            if (!(await LoadAllBeschraenkterProjektzugriffForAllUsersAsync()).TryGetValue(
                _benutzerContext.Anmeldekuerzel, out var alleBeschraenkungen))
            {
                return new List<string>();
            }

            return alleBeschraenkungen.TryGetValue(beschraenkungsTyp,
                out var beschraenkungen)
                ? beschraenkungen
                : new List<string>();
        }

        /// <summary>
        /// Builds, or returns from cache, the restriction patterns of every active user, grouped by
        /// restriction type.
        /// </summary>
        private Task<Dictionary<string, Dictionary<BeschraenkungsTyp, ICollection<string>>>>
            LoadAllBeschraenkterProjektzugriffForAllUsersAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAllBeschraenkterProjektzugriffForAllUsersAsync));

            // Factory for the restriction cache entry; ADMIN is never added, so its lookups always
            // fall through to an empty list.
            return _memoryCache.CreateAutoRefreshAsync(_logger, MemoryCacheKey + nameof(LoadAllBeschraenkterProjektzugriffForAllUsersAsync), async () =>
            {
                var res = new Dictionary<string, Dictionary<BeschraenkungsTyp, ICollection<string>>>();

                using var scope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var dbContext);

                var user = (await scope.ServiceProvider.GetRequiredService<IBenutzerService>()
                    .LoadAllAktiveBenutzerAsync()).ToList();
                foreach (var benutzer in user.Where(u => u.Anmeldekuerzel != "ADMIN"))
                {
                    // Group ids, matched against BenutzerId on group rows as in the rights query.
                    var gruppenIds = benutzer.GruppenZugaenge.Select(g => g.Gruppe.Id);

                    // Unlike the rights query, personal rows require Gruppenzugang to be exactly
                    // false and no EigeneRechte flag is checked; empty patterns are skipped, and
                    // user wildcards * and ? become the LIKE wildcards % and _, e.g. 12* becomes
                    // 12%.
                    var beschratenkungsTypenWerte = await dbContext.LogZugriffe.Where(z =>
                            (z.Gruppenzugang == true && gruppenIds.Contains(z.BenutzerId)) ||
                            (z.Gruppenzugang == false && z.BenutzerId == benutzer.Id))
                        .Where(z => string.IsNullOrEmpty(z.Zugriff) == false)
                        .Select(z => new
                        {
                            Typ = (BeschraenkungsTyp)z.Typ,
                            Value = z.Zugriff.Replace("*", "%").Replace("?", "_")
                        }).ToListAsync();

                    // Every processed user gets an entry even without rows, and the check also
                    // avoids an Add exception when a short name repeats.
                    if (!res.ContainsKey(benutzer.Anmeldekuerzel))
                    {
                        res.Add(benutzer.Anmeldekuerzel, new Dictionary<BeschraenkungsTyp, ICollection<string>>());
                    }


                    // Patterns are appended in query order per type; duplicates are kept.
                    foreach (var beschraenkung in beschratenkungsTypenWerte)
                    {
                        if (!res[benutzer.Anmeldekuerzel].ContainsKey(beschraenkung.Typ))
                        {
                            res[benutzer.Anmeldekuerzel].Add(beschraenkung.Typ, new List<string>());
                        }

                        res[benutzer.Anmeldekuerzel][beschraenkung.Typ].Add(beschraenkung.Value);
                    }
                }

                return res;
            }, MemoryCacheRefresh);
        }

        /// <summary>
        /// Returns one predicate that is true when the project number matches any pattern, or null
        /// when the user has no project restriction.
        /// </summary>
        public async Task<Expression<Func<Projekt, bool>>> ErzeugeBeschraenkterProjektzugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterProjektzugriffAsync));

            var beschraenkungen = await LoadBeschraenkterProjektzugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            // Starting from false makes the OR chain neutral, so a single pattern p yields
            // effectively false OR Like(ProjNr, p).
            var seed = ((Expression<Func<Projekt, bool>>)(p => false));
            // LinqKit's Or joins the expressions; for patterns 10% and 20% the result is false OR
            // Like(ProjNr, "10%") OR Like(ProjNr, "20%").
            return beschraenkungen.Aggregate(seed, (current, pattern) => current.Or(p => EF.Functions.Like(p.ProjNr, pattern)));
        }

        /// <summary>
        /// Returns a one-element sequence whose predicate matches addresses whose Selekt1.Selekt
        /// fits any address pattern, or null without restrictions.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<AdrAdressen, bool>>>> ErzeugeBeschraenkterAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<AdrAdressen, bool>>)(p => false));
            return new []{beschraenkungen.Aggregate(seed, (current, pattern) => current.Or(p => EF.Functions.Like(p.Selekt1.Selekt, pattern)))};
        }

        /// <summary>
        /// Generic form for entities derived from AdressVerknueft, testing the linked Adresse's
        /// Selekt1.Selekt; null when the user has no address patterns.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<T, bool>>>> ErzeugeBeschraenkterAdresszugriffAsync<T>() where T : AdressVerknueft
        {
            _logger.LogTrace("{Method}<{T}> ()", nameof(ErzeugeBeschraenkterAdresszugriffAsync), typeof(T));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<T, bool>>)(p => false));
            return new []{beschraenkungen.Aggregate(seed, (current, pattern) => current.Or(p => EF.Functions.Like(p.Adresse.Selekt1.Selekt, pattern)))};
        }

        /// <summary>
        /// Returns two predicates for AnlageBase entities, one for the owner address and one for
        /// the invoice address; each is true when its field matches any pattern.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<T, bool>>>>
            ErzeugeBeschraenkterAdresszugriffWartungAsync<T>() where T : AnlageBase
        {
            _logger.LogTrace("{Method}<{T}> ()", nameof(ErzeugeBeschraenkterAdresszugriffWartungAsync), typeof(T));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<T, bool>>)(p => false));
            // Both chains start from the same seed instance; each Aggregate builds a new
            // expression, so the two predicates stay independent.
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.AdresseEigentuemer.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.AdresseRechnung.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Throws AlvedorMissingRightsException when the current level of the right is below
        /// mindestLevel; returns normally otherwise.
        /// </summary>
        public async Task EnsureZugriffAsync(Recht recht, RechtLevel mindestLevel)
        {
            _logger.LogTrace("{Method} ({recht}, {mindestLevel})", nameof(EnsureZugriffAsync), recht, mindestLevel);

            var zugriff = await IsZugriffErlaubtAsync(recht, mindestLevel);
            if (!zugriff)
            {
                // Loads the level again only to put the actual level into the exception; the
                // lookup is served from the rights cache.
                var recht2 = await LoadRechtByIdAsync(recht);

                throw new AlvedorMissingRightsException(recht, recht2.Level, mindestLevel);
            }

        }
        /// <summary>
        /// Compares the numeric enum values, so a higher RechtLevel value means more access; e.g.
        /// held level 2 against minimum 1 gives true, and a user without entry holds None.
        /// </summary>
        public async Task<bool> IsZugriffErlaubtAsync(Recht recht, RechtLevel mindestLevel)
        {
            _logger.LogTrace("{Method} ({recht}, {mindestLevel})", nameof(IsZugriffErlaubtAsync), recht, mindestLevel);

            var userRecht = await LoadRechtByIdAsync(recht);
            return (int)userRecht.Level >= (int)mindestLevel;
        }

        /// <summary>
        /// Returns four predicates, one each for the project, invoice, architect and building-owner
        /// address of a project, or null when no address patterns exist.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<Projekt, bool>>>>
            ErzeugeBeschraenkterProjektAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterProjektAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<Projekt, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.ProjektAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.RechnungsAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.ArchitektenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.BauherrenAdresse.Selekt1.Selekt, pattern))),
            };
        }

        /// <summary>
        /// Returns three predicates for RegieBase entities, testing the building-owner, invoice and
        /// project address; null without address patterns.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<T, bool>>>>
            ErzeugeBeschraenkterRegieAdresszugriffAsync<T>() where T : RegieBase
        {
            _logger.LogTrace("{Method}<{T}> ()", nameof(ErzeugeBeschraenkterRegieAdresszugriffAsync), typeof(T));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<T, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.BauherrenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.RechnungsAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.ProjektAdresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Same three address fields as the Regie variant, reached through the Regie navigation of
        /// RegieWartungAnlage.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<RegieWartungAnlage, bool>>>>
            ErzeugeBeschraenkterRegieWartungAnlageAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterRegieWartungAnlageAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<RegieWartungAnlage, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Regie.BauherrenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Regie.RechnungsAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Regie.ProjektAdresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Returns seven predicates, one per address role of the contract's WartAnlage (site,
        /// owner, tenant, property manager, caretaker, leaseholder, invoice); null without address
        /// patterns.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<WartVertraege, bool>>>>
            ErzeugeBeschraenkterWartVertraegeAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterWartVertraegeAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<WartVertraege, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.WartAnlage.AnlagenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p =>
                            EF.Functions.Like(p.WartAnlage.EigentuemerAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.WartAnlage.MieterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.WartAnlage.HausverwalterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.WartAnlage.HausmeisterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.WartAnlage.PaechterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p =>
                            EF.Functions.Like(p.WartAnlage.RechnungsAdresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Same seven address roles as the contract variant, read directly on WartAnlagen.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<WartAnlagen, bool>>>>
            ErzeugeBeschraenkterWartAnlageAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterWartAnlageAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<WartAnlagen, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.AnlagenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.EigentuemerAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.MieterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p =>
                        EF.Functions.Like(p.HausverwalterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.HausmeisterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.PaechterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.RechnungsAdresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Same seven address roles, reached through the order's Anlage navigation.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<WartAuftraege, bool>>>>
            ErzeugeBeschraenkterWartAuftragAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterWartAuftragAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<WartAuftraege, bool>>)(p => false));
            return new[]
            {
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Anlage.AnlagenAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p =>
                            EF.Functions.Like(p.Anlage.EigentuemerAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Anlage.MieterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p =>
                            EF.Functions.Like(p.Anlage.HausverwalterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Anlage.HausmeisterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Anlage.PaechterAdresse.Selekt1.Selekt, pattern))),
                beschraenkungen.Aggregate(seed,
                    (current, pattern) =>
                        current.Or(p => EF.Functions.Like(p.Anlage.RechnungsAdresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// One-element sequence testing the invoice's Adresse; null without address patterns.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<Rechnung, bool>>>>
            ErzeugeBeschraenkterRechnungAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterRechnungAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<Rechnung, bool>>)(p => false));
            return new[]
            {

                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.Adresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// One-element sequence testing the offer's Adresse; null without address patterns.
        /// </summary>
        public async Task<IEnumerable<Expression<Func<Angebot, bool>>>>
            ErzeugeBeschraenkterAngebotAdresszugriffAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterAngebotAdresszugriffAsync));

            var beschraenkungen = await LoadBeschraenkterAdresszugriffAsync();
            if (beschraenkungen.Count == 0)
            {
                return null!;
            }

            var seed = ((Expression<Func<Angebot, bool>>)(p => false));
            return new[]
            {

                beschraenkungen.Aggregate(seed,
                    (current, pattern) => current.Or(p => EF.Functions.Like(p.Adresse.Selekt1.Selekt, pattern)))
            };
        }

        /// <summary>
        /// Returns the project patterns as one regular expression, or .* when the user has no
        /// project restriction, so every project number matches.
        /// </summary>
        public async Task<string> ErzeugeBeschraenkterProjektzugriffRegexStyleAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(ErzeugeBeschraenkterProjektzugriffRegexStyleAsync));

            var beschraenkungen = await LoadBeschraenkterProjektzugriffAsync();
            return beschraenkungen.Count == 0 ? ".*" : ReformatBeschraenkungen(beschraenkungen);
        }

        /// <summary>
        /// Converts LIKE patterns back to regex: each _ becomes a dot, each % becomes .*, and every
        /// pattern is anchored with ^ and $; e.g. 12% and A_B give ^12.*$|^A.B$.
        /// </summary>
        private string ReformatBeschraenkungen(ICollection<string> beschraenkungen)
        {
            _logger.LogTrace("{Method} ({beschraenkungen})", nameof(ReformatBeschraenkungen), beschraenkungen);

            var liste = beschraenkungen.Select(beschraenkung =>
            {
                // Runs before the % replacement, so the dots inserted here are not touched by the
                // second step.
                beschraenkung = beschraenkung.Replace("_", ".");
                if (beschraenkung.Contains("%"))
                {
                    return "^" + beschraenkung.Replace("%", ".*") + "$";
                }
                else
                {
                    return "^" + beschraenkung + "$";
                }
            }).ToList();

            // Joined with |, so a value matches if it fits any single anchored pattern.
            return string.Join('|', liste);
        }
    }
}
