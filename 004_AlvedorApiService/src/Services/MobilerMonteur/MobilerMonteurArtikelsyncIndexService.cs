/*
 * Builds and clears per-catalogue index tables that list the article keys to synchronise to mobile
 * fitters, and tracks each indexing run through state rows in the main context. The public entry
 * points follow the same order. They reject a new run while a recent INDEXING state exists, write
 * a loading state, load the sync settings, narrow the catalogues to those the settings allow, and
 * then fill each catalogue's article database with ArtikelToSyncMobilerMonteur rows. The settings
 * decide which keys are chosen: structure articles from the directory tree, stock articles from
 * the reference table, recently used articles, or the whole catalogue when nothing restricts it. A
 * run ends by writing LOADED or ERROR with its duration in seconds, and the next staleness check
 * compares against that duration.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Referenzdaten;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    /// <summary>
    /// Holds no mutable state of its own. Runs are kept apart only through the state rows read by
    /// IsArtikelSyncIndexCurerntlyRefreshing.
    /// </summary>
    internal class MobilerMonteurArtikelsyncIndexService : IMobilerMonteurArtikelsyncIndexService
    {
        private readonly ILogger<MobilerMonteurArtikelsyncIndexService> _logger;

        /// <summary>
        /// Main context of the current request. The background rebuild does not use it and resolves
        /// its own context from a new scope.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IMobilerMonteuerArtikelSyncSettingService _syncSettingService;
        private readonly IArtikelVerzeichnisService _artikelVerzeichnisService;
        private readonly IArtikelDbContextFactory _artikelDbContextFactory;
        private readonly IKatalogService _katalogService;
        private readonly IArtikelServiceHelper _artikelServiceHelper;
        private readonly IArtikelToSyncMobilerMonteurStateService _artikelToSyncMobilerMonteurStateService;
        private readonly IBenutzerContext _benutzerContext;
        /// <summary>
        /// Supplies the root service provider from which CreateScopedAlvedorContext opens a scope
        /// independent of the current request.
        /// </summary>
        private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;


        public MobilerMonteurArtikelsyncIndexService(ILogger<MobilerMonteurArtikelsyncIndexService> logger, IAlvedorContext ctx, IMobilerMonteuerArtikelSyncSettingService syncSettingService,
            IArtikelVerzeichnisService artikelVerzeichnisService, IArtikelDbContextFactory artikelDbContextFactory, IKatalogService katalogService, IArtikelServiceHelper artikelServiceHelper, IArtikelToSyncMobilerMonteurStateService artikelToSyncMobilerMonteurStateService, IBenutzerContext benutzerContext, IAlvedorServiceProviderFactory serviceProviderFactory)
        {
            _logger = logger;
            _ctx = ctx;
            _syncSettingService = syncSettingService;
            _artikelVerzeichnisService = artikelVerzeichnisService;
            _artikelDbContextFactory = artikelDbContextFactory;
            _katalogService = katalogService;
            _artikelServiceHelper = artikelServiceHelper;
            _artikelToSyncMobilerMonteurStateService = artikelToSyncMobilerMonteurStateService;
            _benutzerContext = benutzerContext;
            _serviceProviderFactory = serviceProviderFactory;
        }

        /// <summary>
        /// Prueft ob bereits ein Artikelsync-Index Indexierungsvorgang laeuft.
        /// Das ist der Fall, wenn in der Datenbank ein ""Laden""-State gefunden wird und dieser nicht laenger als fuenfmal 
        /// so lange dauerte, wie der letzte erfolgreiche Ladevorgang.
        /// Hintergrund ist, dass es laufende Ladevorgaenge geben kann, die nicht mehr existieren, was aber nicht in der Datenbank
        /// vermerkt ist. Ist keine Dauer eines vorherigen Ladevorgangs bekannt, gilt der laufende Vorgang als gescheitert.
        /// Dadurch kann man sich selber aussperren, wenn der neue Index-Build nicht laenger als fuenfmal so lange braucht wie der letzte.
        /// </summary>
        /// <returns>Wenn gerade indiziert wird => true, sonst => false</returns>
        public async Task<bool> IsArtikelSyncIndexCurerntlyRefreshing()
        {
            _logger.LogTrace("{Method}()", nameof(IsArtikelSyncIndexCurerntlyRefreshing));

            // Only the newest INDEXING row by Since is considered. It is read without tracking
            // because it is never changed here.
            var currentState = await _ctx.ArtikelToSyncMobilerMonteurState
                .Where(x => x.IndexState == ArtikelToSyncIndexState.INDEXING).AsNoTracking()
                .OrderByDescending(x => x.Since).FirstOrDefaultAsync();

            // With no INDEXING row at all, no run counts as active.
            if(currentState == null)
            {
                return false;
            }

            var now = DateTime.Now;
            // A run counts as stale when its duration or start is unknown, or when the elapsed
            // time exceeds five times the last build time. Example: LastIndexBuildTime 120 and a
            // start 700 s ago gives 700 > 600, so the method returns false; a start 500 s ago
            // returns true. The repeated null checks mean the arithmetic clause only runs when
            // both values are set.
            if(currentState.LastIndexBuildTime == null || 
                currentState.Since == null || 
                (currentState.LastIndexBuildTime != null && 
                currentState.Since != null && 
                (now - currentState.Since).Value.TotalSeconds > currentState.LastIndexBuildTime * 5))
            {
                // Falls back to a fixed text when Since is null, so the warning can still be
                // built.
                string sinceForLog = currentState.Since == null ? "Zeitpunkt unbekannt" : $"{currentState.Since}";
                _logger.LogWarning("Der vorherige Indizierungsvorgang (" + sinceForLog + ") scheint gescheitert zu sein.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checkt, ob bereits Eintraege in den Index-Tabellen sind.
        /// Ist dies nicht der Fall, so werden diese aufgebaut.
        /// </summary>
        public async Task BuildIndexTablesAsync()
        {
            _logger.LogTrace("{Method}()", nameof(BuildIndexTablesAsync));

            // Throws AlvedorInvalidOperationException when another run looks active, before any
            // state is written.
            await EnsureNotYetIndexingAsync();
            // The loading state is written before the build so that concurrent callers see a run
            // in progress.
            await _artikelToSyncMobilerMonteurStateService.WriteLoadingStateAsync();
            var syncEinstellungen = await _syncSettingService.LoadKatalogSyncEinstellungenAsync();
            // No clearing happens here. PatchEntitiesToAddAsync skips keys already indexed, so
            // calling this again only adds missing keys.
            await BuildIndexTablesInternalAsync(syncEinstellungen, _ctx);            
        }

        /// <summary>
        /// Works like BuildIndexTablesAsync, but first empties the index tables of every known
        /// catalogue, because ClearIndexTablesAsync is called without a list.
        /// </summary>
        public async Task RebuildIndexTablesAsync()
        {
            _logger.LogTrace("{Method}()", nameof(RebuildIndexTablesAsync));

            await EnsureNotYetIndexingAsync();
            await _artikelToSyncMobilerMonteurStateService.WriteLoadingStateAsync();
            var syncEinstellungen = await _syncSettingService.LoadKatalogSyncEinstellungenAsync();
            // Clearing runs after the loading state is written and before the build, so readers
            // never see a half-old index marked LOADED.
            await ClearIndexTablesAsync();
            await BuildIndexTablesInternalAsync(syncEinstellungen, _ctx);
        }

        /// <summary>
        /// Validates and clears while the caller waits, then starts the build without awaiting it.
        /// The call returns while indexing continues, and completion shows only in the state row.
        /// </summary>
        public async Task FireRebuildOfIndexTablesAsync(IList<string>? kataloge = null)
        {
            _logger.LogTrace("{Method}({kataloge})", nameof(FireRebuildOfIndexTablesAsync), kataloge);

            await EnsureNotYetIndexingAsync();
            // Null or empty input is rejected before settings are loaded. The second check rejects
            // lists where nothing survives filtering. Example: requesting ["ABCD"] when only
            // ["EFGH"] is allowed leaves an empty list, so the check at the next step throws.
            EnsureKatalogeNotEmtpy(kataloge);
            var syncEinstellungen = await _syncSettingService.LoadKatalogSyncEinstellungenAsync();
            kataloge = await GetAllowedKatalogeAsync(syncEinstellungen, _ctx, kataloge);
            EnsureKatalogeNotEmtpy(kataloge);
            // The loading state is written only after validation, so a rejected call leaves the
            // state untouched.
            await _artikelToSyncMobilerMonteurStateService.WriteLoadingStateAsync();
            // Only the chosen catalogues are cleared, and only by their Bereich.
            await ClearIndexTablesAsync(kataloge);

            // The mandant is read from the current user context here and handed on, because the
            // build resolves its context in a fresh scope. The returned task is not awaited.
            BuildIndexTablesInternalWithInternalContextAsync(syncEinstellungen, kataloge, _benutzerContext.Mandant);
        }

        /// <summary>
        /// Deletes index rows per catalogue with ExecuteDeleteAsync, so rows are removed in the
        /// database without being loaded.
        /// </summary>
        public async Task ClearIndexTablesAsync(IList<string>? kataloge = null)
        {
            _logger.LogTrace("{Method}({kataloge})", nameof(ClearIndexTablesAsync), kataloge);

            bool forceDeleteAll = false;
            var all = await _katalogService.LoadKatalogeAsync();
            var allKataloge = all.Select(k => k.Kuerzel).ToList();
            // A null or empty list means all known catalogues. In that case each catalogue's whole
            // table is emptied instead of being filtered by Bereich.
            if (kataloge == null || !kataloge.Any())
            {
                // Loesche alle
                kataloge = allKataloge;
                forceDeleteAll = true;
            }

            _logger.LogDebug("Deleting ArtikelSyncIndexTables: " + string.Join(", ", kataloge));

            foreach (var katalog in kataloge)
            {
                // Names are matched case-insensitively against the catalogue service. Unknown
                // names are logged and skipped rather than failing the call.
                if (!allKataloge.Contains(katalog, StringComparer.CurrentCultureIgnoreCase)) 
                {
                    _logger.LogWarning("Katalog " + katalog + " nicht gefunden. Skip.");
                    continue; 
                }

                try
                {
                    _logger.LogDebug("Deleting ArtikelSyncIndexTable: " + katalog);
                    // Each catalogue gets its own article database handle from the factory,
                    // disposed after its delete.
                    using (_artikelDbContextFactory.GetDbContext(katalog, out IArtikelDbContext? db))
                    {
                        if (forceDeleteAll)
                        {
                            await db.ArtikelToSyncMobilerMonteur.ExecuteDeleteAsync();                            
                        }
                        else
                        {
                            // Removes only rows whose Bereich equals the name as the caller
                            // spelled it. The comparison runs in the database.
                            await db.ArtikelToSyncMobilerMonteur.Where(a => a.Bereich == katalog).ExecuteDeleteAsync();
                        }
                    }                    
                }
                catch (Exception ex) 
                {
                    // A failure for one catalogue is logged and the loop goes on. The caller is
                    // not told.
                    _logger.LogError(ex, "Fehler beim Vorloeschen der Artikelsync-Tabelle fuer Katalog " + katalog + ".");                    
                }
            }
        }

        #region Index-Refresh

        /// <summary>
        /// Throws AlvedorArgumentException on a null or empty list. Otherwise it does nothing.
        /// </summary>
        private void EnsureKatalogeNotEmtpy(IList<string>? kataloge)
        {
            _logger.LogTrace("{Method}({syncEinstellungen})", nameof(EnsureKatalogeNotEmtpy), kataloge);

            if (kataloge == null || !kataloge.Any())
            {
                throw new AlvedorArgumentException("Es wurden keine Kataloge uebergeben.");
            }
        }

        /// <summary>
        /// Returns the requested catalogues that the settings allow, keeping the caller's order and
        /// spelling. With no request it returns all allowed catalogues.
        /// </summary>
        private async Task<IList<string>> GetAllowedKatalogeAsync(DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IAlvedorContext ctx, IList<string>? kataloge = null)
        {
            _logger.LogTrace("{Method}({syncEinstellungen}, {ctx}, {kataloge})", nameof(GetAllowedKatalogeAsync), syncEinstellungen, ctx, kataloge);

            var katalogeFromSettings = await GetKatalogeAsync(syncEinstellungen);
            if (kataloge == null || !kataloge.Any())
            {
                // Lade alle Kataloge aus den Einstellungen
                kataloge = katalogeFromSettings.ToList();
            }
            else
            {
                // Example: a request for ["abcd","XYZ1"] with ["ABCD"] allowed returns ["abcd"].
                kataloge = kataloge.Where(k => katalogeFromSettings.Contains(k, StringComparer.CurrentCultureIgnoreCase)).ToList();                
            }

            return kataloge;
        }

        /// <summary>
        /// Builds on the request context. The duration is measured around the whole build and
        /// stored with the final state.
        /// </summary>
        private async Task BuildIndexTablesInternalAsync(DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({syncEinstellungen})", nameof(BuildIndexTablesInternalAsync), syncEinstellungen);

            DateTime startTime = DateTime.Now;

            var kataloge = await GetAllowedKatalogeAsync(syncEinstellungen, ctx);
            // LOADED only when every catalogue succeeded; otherwise ERROR.
            var state = await BuildIndexTablesForKatalogeAsync(syncEinstellungen, kataloge, ctx) ? ArtikelToSyncIndexState.LOADED : ArtikelToSyncIndexState.ERROR;
            // Seconds are truncated, so 95.8 s is stored as 95.
            await _artikelToSyncMobilerMonteurStateService.WriteStateAsync(state, (long)((DateTime.Now - startTime).TotalSeconds));
        }

        /// <summary>
        /// Background variant. It resolves its own scope and context, and writes the state through
        /// that context because the request context may be gone.
        /// </summary>
        private async Task BuildIndexTablesInternalWithInternalContextAsync(DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IList<string> kataloge, string mandant)
        {
            _logger.LogTrace("{Method}({syncEinstellungen},{kataloge},{mandant})", nameof(BuildIndexTablesInternalWithInternalContextAsync), syncEinstellungen, kataloge, mandant);            
            
            // The scope lives until the method ends and is disposed with it.
            using var scope = CreateScopedAlvedorContext(out var ctx, mandant);

            DateTime startTime = DateTime.Now;
            var state = await BuildIndexTablesForKatalogeAsync(syncEinstellungen, kataloge, ctx) ? ArtikelToSyncIndexState.LOADED : ArtikelToSyncIndexState.ERROR;
            // Passing ctx makes the state write go through the scoped context instead of the
            // injected one.
            await _artikelToSyncMobilerMonteurStateService.WriteStateAsync(state, (long)((DateTime.Now - startTime).TotalSeconds), ctx);

            ((IDisposable)ctx).Dispose();
            _logger.LogInformation("\r\n" +
                                    "    /\\_/\\\r\n" +
                                    "   ( o.o )\r\n" +
                                    "    > ^ <\r\n");
        }

        /// <summary>
        /// Opens a DI scope and gives it an HttpContext whose query holds only the mandant, so
        /// services resolved there see that mandant as if it came from a request. The context is
        /// then resolved from the scope. The scope is returned so the caller can dispose it; the
        /// context belongs to it.
        /// </summary>
        private IServiceScope CreateScopedAlvedorContext(out IAlvedorContext context, string mandant)
        {
            _logger.LogTrace("{Method}({context}, {mandant})", nameof(CreateScopedAlvedorContext), "context", mandant);

            try
            {
                var serviceScope = _serviceProviderFactory.ServiceProvider.CreateScope();

                // HttpContext busting
                var hcAccessor = serviceScope.ServiceProvider.GetRequiredService<IHttpContextAccessor>();
                // Outside a request there is no HttpContext, so an empty one is created.
                if (hcAccessor.HttpContext == null)
                {
                    hcAccessor.HttpContext = new DefaultHttpContext();
                }
                // Replaces the whole query collection, so any other query values on an existing
                // context are dropped.
                hcAccessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>()
                {
                    { "mandant", mandant },
                });

                context = serviceScope.ServiceProvider.GetRequiredService<IAlvedorContext>();
                return serviceScope;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Konnte Scoped AlvedorContext nicht erstellen.");
                throw;
            }
        }

        /// <summary>
        /// Builds every catalogue even after an earlier one failed, and reports overall success.
        /// </summary>
        private async Task<bool> BuildIndexTablesForKatalogeAsync(DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IList<string> kataloge, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({syncEinstellungen},{kataloge},{ctx})", nameof(BuildIndexTablesForKatalogeAsync), syncEinstellungen, kataloge, ctx);

            bool anyFailed = false;
            foreach (var katalog in kataloge)
            {
                _logger.LogInformation("Building Index for Katalog " + katalog + ".");
                // Uses the non-short-circuit | so that the right side, and with it the build,
                // still runs once anyFailed is true. With || the later catalogues would be
                // skipped.
                anyFailed = anyFailed | !await TryBuildIndexTableAsync(katalog, syncEinstellungen, ctx);
            }

            // true = erfolgreich: die Aufrufer setzen damit den Status LOADED, sonst ERROR
            return !anyFailed;
        }


        /// <summary>
        /// Builds one catalogue's index. Returns false when an exception occurs or when an
        /// unrestricted catalogue is larger than MaxArtikel.
        /// </summary>
        private async Task<bool> TryBuildIndexTableAsync(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({katalog},{syncEinstellungen},{ctx})", nameof(TryBuildIndexTableAsync), katalog, syncEinstellungen, ctx);

            bool success = true;
            try
            {
                using (_artikelDbContextFactory.GetDbContext(katalog, out IArtikelDbContext? artikelDbContext))
                {
                    var database = ((DbContext)artikelDbContext).Database;
                    // Each command on this catalogue database may run up to 60 seconds.
                    database.SetCommandTimeout(60);
                    _logger.LogDebug($"Artikel Database for {katalog}:{database.GetDbConnection().DataSource}\\{database.GetDbConnection().Database}");

                    IList<ArtikelToSyncMobilerMonteur> indexEntites;

                    // The count is always queried, but only the unrestricted branch uses it.
                    var anzahlArtikel = await artikelDbContext.ArtSatzA.CountAsync(a => a.Bereich == katalog);
                    // With no stock, no structure and no usage window, the whole catalogue is
                    // indexed, but only if it fits. Example: MaxArtikel 30000 with 45000 articles
                    // logs an error and returns false; 20000 articles are all taken.
                    if (syncEinstellungen != null && !syncEinstellungen.Lager && !syncEinstellungen.Strukturartikel && syncEinstellungen.VerwendeteArtikelSeitDays <= 0)
                    {
                        if (anzahlArtikel <= syncEinstellungen.MaxArtikel)
                        {
                            indexEntites = (await artikelDbContext.ArtSatzA.Where(a => a.Bereich == katalog).Select(a => new ArtikelToSyncMobilerMonteur() { Schluessel = a.Schluessel, Bereich = a.Bereich }).ToListAsync()).ToList();
                        }
                        else
                        {
                            _logger.LogError($"Es sind keinerlei Einschraenkungen hinsichtlich Artikelsynchronisation getroffen. Der Katalog {katalog} kann nicht zum Synchronisieren verwendet werden, da er zu viele Artikel (={anzahlArtikel} vs max {syncEinstellungen.MaxArtikel}) beinhaltet.");
                            return false;
                        }
                    }
                    else
                    {
                        // Otherwise the keys come from the settings-driven selection.
                        indexEntites = (await GetIndexArtikelForKatalogAsync(katalog, syncEinstellungen, artikelDbContext, ctx)).ToList();
                    }

                        // Drops keys already indexed for this catalogue, so a rerun without
                        // clearing adds no duplicates.
                        indexEntites = await PatchEntitiesToAddAsync(katalog, artikelDbContext, indexEntites);
                    

                    // The MaxArtikel cap is applied after deduplication, so existing rows do not
                    // count toward it.
                    artikelDbContext.ArtikelToSyncMobilerMonteur.AddRange(indexEntites.Take(syncEinstellungen.MaxArtikel));
                    await ((DbContext)artikelDbContext).SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception marks only this catalogue as failed. The database handle is
                // disposed by the using block.
                _logger.LogError(ex, "Fehler beim Aufbauen der Artikelindex Hilfstabelle fuer Katalog " + katalog + ".");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Loads the keys already indexed under this Bereich and keeps only new entities. The
        /// in-memory check is an exact, case-sensitive List.Contains. Example: existing "ABCD1"
        /// removes an entity "ABCD1" but keeps "abcd1".
        /// </summary>
        private async Task<IList<ArtikelToSyncMobilerMonteur>> PatchEntitiesToAddAsync(string katalog, IArtikelDbContext artikelDbContext, IList<ArtikelToSyncMobilerMonteur> entities)
        {
            _logger.LogTrace("{Method}({katalog},{artikelDbContext},{entitiesCount} {entityType})", nameof(PatchEntitiesToAddAsync), katalog, artikelDbContext, entities.Count, nameof(ArtikelToSyncMobilerMonteur));

            var existingEntities = await artikelDbContext.ArtikelToSyncMobilerMonteur.TagWith("ExistingEntities").Where(a => a.Bereich == katalog).Select(a => a.Schluessel).ToListAsync();
            if (existingEntities.Any())
            {
                _logger.LogInformation($"Es exisitieren bereits: {existingEntities.Count} SyncArtikel fuer {katalog}");
                entities = entities.Where(e => !existingEntities.Contains(e.Schluessel)).ToList();
                _logger.LogInformation($"Fuege {entities.Count()} SyncArtikel hinzu.");
            }

            return entities;
        }

        private async Task EnsureNotYetIndexingAsync()
        {
            _logger.LogTrace("{Method}()", nameof(EnsureNotYetIndexingAsync));

            // Shares the staleness rule of IsArtikelSyncIndexCurerntlyRefreshing, so a stale
            // INDEXING row does not block a new run.
            if(await IsArtikelSyncIndexCurerntlyRefreshing())
            {
                throw new AlvedorInvalidOperationException("Bitte warten Sie den aktuell laufenden Indizierungsvorgang ab und versuchen Sie es erneut.");
            }
        }

        /// <summary>
        /// Structure keys come first, then stock keys. When either is active, the usage window
        /// filters them; otherwise the usage window is the only source.
        /// </summary>
        private async Task<IEnumerable<ArtikelToSyncMobilerMonteur>> GetIndexArtikelForKatalogAsync(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IArtikelDbContext artikelDbContext, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({katalog}, {syncEinstellungen}, {ctx})", nameof(GetIndexArtikelForKatalogAsync), katalog, syncEinstellungen, ctx);

            List<ArtikelToSyncMobilerMonteur> entities = new List<ArtikelToSyncMobilerMonteur>();
            /* Neuer "Algorithmus":
             * (1) Wenn StrukturArtikel und/oder Lager ausgewaehlt sind, dann werden diese zuerst geholt, da diese per Regel dem Katalog des Mandanten sonst nicht zur Verfuegung stehen
             * (2) Schliesslich wuerden dann noch die zuletzt verwendeten Artikeln geholt, soweit von den Einstellungen her welche da sind, bis das Limit auf 30k erreicht ist
             * 
             * Dabei muss es geben (wenn keine Einstellungen vom User eingegebn wurden, dann holen wir uns nur die letzten 30k vom Katalog).
             */
            if (syncEinstellungen.Strukturartikel)
            {
                // Bereich is taken from the first four characters of each key, not from katalog. A
                // key shorter than four characters throws, and TryBuildIndexTableAsync catches
                // that as a catalogue failure.
                var strukturRootArtikel = await LoadStrukturArtikelSchluesselAsync(katalog, syncEinstellungen.MaxArtikel, ctx);
                entities.AddRange(strukturRootArtikel.Select(artikel => new ArtikelToSyncMobilerMonteur()
                {
                    Schluessel = artikel,
                    Bereich = artikel[..4]
                }).ToList());
            }

            if (syncEinstellungen.Lager)
            {
                var lagerArtikel = await LoadLagerArtikelSchluesselAsync(katalog, syncEinstellungen.MaxArtikel, ctx);
                // Stock keys are narrowed by the helper to those it considers valid, capped at
                // MaxArtikel.
                var lagerArtikelGueltigeSchluessel = await this._artikelServiceHelper.LoadGueltigeArtikelSchluesselBySchluesselAsync(lagerArtikel, katalog, syncEinstellungen.MaxArtikel);
                PatchLagerartikel(lagerArtikelGueltigeSchluessel, entities);
            }

            // Wenn Lager oder Struktur aktiv sind, dann holen wir uns keine normalen Artikel mehr
            // Stattdessen muessen wir ggf. entfernen wenn verwendete Artikel aktiv sind
            if (syncEinstellungen.Strukturartikel || syncEinstellungen.Lager)
            {
                if (syncEinstellungen.VerwendeteArtikelSeitDays > 0)
                {
                    // Here the usage window removes entries instead of adding them.
                    await RemoveNotLastUsedArtikelAsnyc(entities, syncEinstellungen.VerwendeteArtikelSeitDays, artikelDbContext);
                }

                return entities;
            }

            // Reached only when neither flag is set. TryBuildIndexTableAsync calls this method in
            // that case only with VerwendeteArtikelSeitDays above zero, so the result is not empty
            // by default.
            var normalArtikel = await LoadZuletztVerwendeteArtikelSchluesselAsync(katalog, syncEinstellungen, artikelDbContext);
            PatchNormalartikel(normalArtikel, entities);
            return entities;
        }

        /// <summary>
        /// Removes entities whose article has a LastUsage before the cutoff or none at all. Keys
        /// are compared in upper case.
        /// </summary>
        private async Task RemoveNotLastUsedArtikelAsnyc(List<ArtikelToSyncMobilerMonteur> entities, uint days, IArtikelDbContext artikelDbContext)
        {
            _logger.LogTrace("{Method}({entitiesCount} {entity}, {days}, {artikelDbContext})", nameof(RemoveNotLastUsedArtikelAsnyc), entities.Count, nameof(ArtikelToSyncMobilerMonteur), days, artikelDbContext);
                        
            // The cutoff is midnight of the day that lies the given number of days back. With days
            // = 30 it is the start of the day 30 days ago.
            DateTime minUsageDate = DateTime.Now.AddDays(-1 * days).Date;
            // Sorting the upper-cased keys gives a fixed order for paging with Skip and Take.
            List<string> schluessel = entities.Select(e=>e.Schluessel.ToUpper()).OrderBy(s=>s).ToList();
            // Example: 12000 keys give 12000/5000 + 1 = 3 pages covering 5000, 5000 and 2000 keys.
            var pages = (schluessel.Count / 5000)+1;
            var page = 0;

            /* Da muss paginiert werden, weil max 8000 SQL-Parameter sind.
             */
            while (page < pages)
            {
                var pagedTargets = schluessel.Skip(page * 5000).Take(5000).ToList();
                // Each page becomes one Contains list of up to 5000 parameters in the generated
                // SQL.
                List<string> pageSchluesselToRemove = await artikelDbContext.ArtSatzA
                    .Where(a=> a.LastUsage < minUsageDate || a.LastUsage == null)
                    .Where(a => pagedTargets.Contains(a.Schluessel.ToUpper())).OrderBy(a => a.Schluessel)
                    .Select(a=>a.Schluessel.ToUpper())
                    .TagWith($"RemoveNotLastUsedArtikel Page {page+1}/{pages}")
                    .ToListAsync();

                // The database returns upper-cased keys, so the removal compares
                // case-insensitively against the original spelling.
                entities.RemoveAll(e => pageSchluesselToRemove.Contains(e.Schluessel, StringComparer.CurrentCultureIgnoreCase));

                page++;
            }            
        }

        /// <summary>
        /// Adds stock keys not already present, compared case-insensitively, so structure entries
        /// keep priority.
        /// </summary>
        private void PatchLagerartikel(IEnumerable<string> lagerArtikel, List<ArtikelToSyncMobilerMonteur> entities)
        {
            _logger.LogTrace("{Method}({normalArtikel}, {entitiesCount})", nameof(PatchLagerartikel), lagerArtikel, entities.Count);



            // The lookup rescans entities for each candidate, so the cost grows with both list
            // sizes.
            var lagerArtikelToAdd = lagerArtikel.Where(a => !entities.Select(e => e.Schluessel).Contains(a, StringComparer.CurrentCultureIgnoreCase));
            entities.AddRange(lagerArtikelToAdd.Select(artikel => new ArtikelToSyncMobilerMonteur()
            {
                Schluessel = artikel,
                Bereich = artikel[..4]
            }).ToList());
        }

        /// <summary>
        /// Same merge as PatchLagerartikel, applied to recently used keys.
        /// </summary>
        private void PatchNormalartikel(IEnumerable<string> normalArtikel, List<ArtikelToSyncMobilerMonteur> entities)
        {
            _logger.LogTrace("{Method}({normalArtikel}, {entitiesCount}, {entity})", nameof(PatchNormalartikel), normalArtikel, entities.Count, nameof(ArtikelToSyncMobilerMonteur));

            var normalArtikelToAdd = normalArtikel.Where(a => !entities.Select(e => e.Schluessel).Contains(a, StringComparer.CurrentCultureIgnoreCase));
            entities.AddRange(normalArtikelToAdd.Select(artikel => new ArtikelToSyncMobilerMonteur()
                {
                    Schluessel = artikel,
                    Bereich = artikel[..4]
                }).ToList());
        }

        #endregion

        #region Artikelschluessel-Ermittlung        
        /// <summary>
        /// An empty catalogue list in the settings means every catalogue the catalogue service
        /// knows.
        /// </summary>
        private async Task<IEnumerable<string>> GetKatalogeAsync(DtoKatalogSyncEinstellungenMobV2 syncEinstellungen)
        {
            _logger.LogTrace("{Method}({syncEinstellungen})", nameof(GetKatalogeAsync), syncEinstellungen);

            return syncEinstellungen.Kataloge.Any() ? syncEinstellungen.Kataloge : (await _katalogService.LoadKatalogeAsync()).ToList().Select(k => k.Kuerzel);
        }

        /// <summary>
        /// Returns the most recently used keys first, capped at MaxArtikel. Articles without
        /// LastUsage fail the comparison and are left out.
        /// </summary>
        private async Task<List<string>> LoadZuletztVerwendeteArtikelSchluesselAsync(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, IArtikelDbContext artikelDbContext)
        {
            _logger.LogTrace("{Method}({katalog}, {syncEinstellungen})", nameof(LoadZuletztVerwendeteArtikelSchluesselAsync), katalog, syncEinstellungen);

            if (syncEinstellungen.VerwendeteArtikelSeitDays <= 0)
            {
                return new List<string>();
            }

            DateTime minUsageDate = DateTime.Now.AddDays(-1 * syncEinstellungen.VerwendeteArtikelSeitDays).Date;

            return await artikelDbContext.ArtSatzA.Where(a=> a.Bereich == katalog).Where(a => a.LastUsage >= minUsageDate)
                .OrderByDescending(a => a.LastUsage).Select(a => a.Schluessel)
                .Take(syncEinstellungen.MaxArtikel).ToListAsync();
        }

        /// <summary>
        /// Walks each root directory and stops once at least take keys are collected. Example: with
        /// take 100, roots yielding 80 and then 50 give 130 keys before the loop stops, and
        /// Distinct may shrink that list.
        /// </summary>
        private async Task<List<string>> LoadStrukturArtikelSchluesselAsync(string katalog, int take, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({katalog}, {take}, {ctx})", nameof(LoadStrukturArtikelSchluesselAsync), katalog, take, ctx);

            var rootVeichnisse = await _artikelVerzeichnisService.LoadVerzeichnisAsync(katalog, ctx);
            List<string> artikels = new List<string>();

            _logger.LogInformation($"{rootVeichnisse.Count()} Root-Verzeichnisse für {katalog} gefunden!");

            foreach (var verzeichnis in rootVeichnisse.ToList())
            {
                artikels.AddRange(await LoadArtikelSchluesselAusChildVerzeichnisRecursiveAsync(verzeichnis, katalog, take));

                if(artikels.Count >= take)
                {
                    break;
                }
            }

            // Distinct compares case-sensitively, so keys differing only in case both stay.
            return artikels.Distinct().ToList();
        }

        /// <summary>
        /// Leaves return keys from the directory service; inner nodes recurse. take is passed on
        /// unchanged, so each leaf may return up to take keys, and a node stops after the child
        /// that reaches the limit.
        /// </summary>
        private async Task<IEnumerable<string>> LoadArtikelSchluesselAusChildVerzeichnisRecursiveAsync(DtoArtikelVerzeichnis verzeichnis, string katalog, int take)
        {
            _logger.LogTrace("{Method}({verzeichnis},{katalog}, {take})", nameof(LoadArtikelSchluesselAusChildVerzeichnisRecursiveAsync), verzeichnis.Bezeichnung, katalog, take);

            List<string> schluessel = new List<string>();

            if (verzeichnis.Children == null || !verzeichnis.Children.Any())
            {                
                return await _artikelVerzeichnisService.LoadArtikelSchluesselInVerzeichnisAsync(verzeichnis, katalog, take);
            }

            foreach (var child in verzeichnis.Children)
            {
                schluessel.AddRange(await LoadArtikelSchluesselAusChildVerzeichnisRecursiveAsync(child, katalog, take));

                if (schluessel.Count >= take)
                {
                    break;
                }
            }

            return schluessel;
        }

        /// <summary>
        /// Sucht zum Katalog.
        /// Artikel, die Lager führen.
        /// Lauter Artikel die von einer anderen Nummer Lager aktualisiert werden.
        /// Ermittle welches die zugrundeliegende Referenz ist und übernimm diese.
        /// </summary>
        private async Task<List<string>> LoadLagerArtikelSchluesselAsync(string katalog, int take, IAlvedorContext ctx)
        {
            _logger.LogTrace("{Method}({katalog}, {take}, {ctx})", nameof(LoadLagerArtikelSchluesselAsync), katalog, take, ctx);

            // Joins Referenzen with itself on LinkId and keeps rows whose linked partner's Nummer
            // starts with "@@@@" while their own does not. The second branch goes one more step by
            // matching Nummer to a third row. The union is ordered, restricted to keys whose first
            // four characters equal katalog, and capped at take, all in one SQL query.
            return await ctx.Referenzen.Join(ctx.Referenzen, r1 => r1.LinkId, r2 => r2.LinkId, (r1, r2) => new { r1, r2 })
                .Where(joined => joined.r2.Nummer.Substring(0, 4) == "@@@@" && joined.r1.Nummer.Substring(0, 4) != "@@@@")
                .Select(joined => new { Schluessel = joined.r1.Nummer })
                .Union(ctx.Referenzen.Join(ctx.Referenzen, r1 => r1.LinkId, r2 => r2.LinkId, (r1, r2) => new { r1, r2 })
                    .Join(ctx.Referenzen, joined => joined.r1.Nummer, r3 => r3.Nummer, (joined, r3) => new { r1 = joined.r1, r2 = joined.r2, r3 })
                    .Where(joined => joined.r2.Nummer.Substring(0, 4) == "@@@@" && joined.r3.Nummer.Substring(0, 4) != "@@@@")
                    .Select(joined => new { Schluessel = joined.r3.Nummer }))
                .OrderBy(result => result.Schluessel)
                .Where(a => a.Schluessel.Substring(0, 4) == katalog)
                .Select(a => a.Schluessel)
                .Take(take)
                .ToListAsync();
        }

        #endregion
    }
}
