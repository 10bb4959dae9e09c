/*
 * Reads and writes maintenance devices (WartungGeraete) of an Anlage. It also handles the two
 * levels devices are filed under, Ebenen and Gruppen, and the article rows attached to a device.
 * Every public method first asks IRechtService for the needed right level, then reads through
 * IAlvedorContext. Loads project entities to DTOs with an AutoMapper configuration built per call.
 * A device save runs inside a serializable transaction after taking the Anlage lock: it resolves
 * or creates the Ebene, then the Gruppe inside that Ebene, then writes the device. After a device
 * is moved or deleted, its Gruppe and Ebene are removed once nothing refers to them any more.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Transactions;

namespace Alvedor.Api.Service.Services.Wartungswesen;
internal class WartungGeraeteService : IWartungGeraeteService
{
    /// <summary>
    /// Sentinel for "no id". DTO ids for an Ebene or Gruppe above this value are looked up by id,
    /// and others by Bezeichnung. It also fills a missing Gruppe EbeneId and marks that no previous
    /// Ebene has to be cleaned up after a save.
    /// </summary>
    private const int KeineEbeneId = -1;
    private readonly ILogger<WartungGeraeteService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    /// <summary>
    /// Supplies the per-Anlage lock that writes take before changing device data;
    /// EnsureLockingAsync is called after the transaction has been opened.
    /// </summary>
    private readonly IWartungLockService _wartungLockService;
    /// <summary>
    /// Source of the login short name written into the Erfasst and Geaendert audit fields on save.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    /// <summary>
    /// Called at the start of every public method; EnsureZugriffAsync is awaited before any data is
    /// read, so a missing right stops the call before the database is queried.
    /// </summary>
    private readonly IRechtService _rechtService;
    public WartungGeraeteService(
        ILogger<WartungGeraeteService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IWartungLockService wartungLockService,
        IBenutzerContext benutzerContext,
        IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _wartungLockService = wartungLockService;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
    }
    /// <summary>
    /// Returns all Ebenen of a single Anlage sorted by Bezeichnung. The sort comes after ProjectTo,
    /// so it works on the DTO property as part of the same query.
    /// </summary>
    public async Task<IEnumerable<DtoGeraetEbene>> LoadGeraeteEbenenAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadGeraeteEbenenAsync), anlagenNr);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Lesen)
            .ConfigureAwait(false);
        var mapperConfig = _mapperConfigurationFactory
            .CreateMap<WartungGeraeteEbenen, DtoGeraetEbene>();
        return await _ctx.WartungGeraeteEbenen.Where(w => w.AnlagenNummer == anlagenNr)
            .ProjectTo<DtoGeraetEbene>(mapperConfig)
            .OrderBy(w => w.Bezeichnung)
            .ToListAsync()
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Same as the single-Anlage overload, but matches Ebenen whose AnlagenNummer is among the
    /// Anlagen that GetAnlagen selects from the list for Anlagenart.Wartungshistorie.
    /// </summary>
    public async Task<IEnumerable<DtoGeraetEbene>> LoadGeraeteEbenenAsync(IList<DtoAnlageInfo> anlagen)
    {
        _logger.LogTrace("{Method} ({anlagen})", nameof(LoadGeraeteEbenenAsync), anlagen);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Lesen)
            .ConfigureAwait(false);
        var mapperConfig = _mapperConfigurationFactory
            .CreateMap<WartungGeraeteEbenen, DtoGeraetEbene>();
        return await _ctx.WartungGeraeteEbenen
            .Where(w => anlagen.GetAnlagen(Anlagenart.Wartungshistorie).Contains(w.AnlagenNummer))
            .ProjectTo<DtoGeraetEbene>(mapperConfig)
            .OrderBy(w => w.Bezeichnung)
            .ToListAsync()
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Loads the Gruppen of one Anlage, narrowed by WhereGruppenInEbene with the given ebeneId,
    /// sorted by Bezeichnung.
    /// </summary>
    public async Task<IEnumerable<DtoGeraetGruppe>> LoadGeraeteGruppenAsync(string anlagenNr, int ebeneId)
    {
        _logger.LogTrace("{Method} ({anlagenNr} {ebeneId})", nameof(LoadGeraeteGruppenAsync), anlagenNr, ebeneId);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Lesen)
            .ConfigureAwait(false);
        var mapperConfig = _mapperConfigurationFactory
            .CreateMap<WartungGeraeteGruppen, DtoGeraetGruppe>();

        return await _ctx.WartungGeraeteGruppen.Where(w => w.AnlagenNummer == anlagenNr)
            .WhereGruppenInEbene(ebeneId)
            .ProjectTo<DtoGeraetGruppe>(mapperConfig)
            .OrderBy(w => w.Bezeichnung)
            .ToListAsync()
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Loads devices whose Ebene belongs to the Anlage, since the device itself is matched through
    /// its Ebene navigation. ebeneId and gruppeId are passed on to the WhereEbene and WhereGruppe
    /// filters, and results sort by GeraeteId.
    /// </summary>
    public async Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(string anlagenNr, int ebeneId, int gruppeId)
    {
        _logger.LogTrace("{Method} ({anlagenNr} {ebeneId} {gruppeId})", nameof(LoadGeraeteAsync), anlagenNr, ebeneId, gruppeId);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Lesen)
            .ConfigureAwait(false);
        // The device map comes from the MapWartungGeraete configuration extension rather than a
        // plain CreateMap, unlike the Ebene and Gruppe loads.
        var mapperConfig = _mapperConfigurationFactory
            .Create(cfg => cfg.MapWartungGeraete());

        return await _ctx.WartungGeraete.Where(r => r.Ebene.AnlagenNummer == anlagenNr)
            .WhereEbene(ebeneId)
            .WhereGruppe(gruppeId)
            .ProjectTo<DtoGeraet>(mapperConfig)
            .OrderBy(g => g.GeraeteId)
            .ToListAsync()
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Multi-Anlage variant that uses the Wartungshistorie selection of the list. druckMerker goes
    /// to WhereMitDruckMerker; ebeneId may be null and gruppeId defaults to -1, and each is passed
    /// unchanged to its filter.
    /// </summary>
    public async Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(IList<DtoAnlageInfo> anlagen, int? ebeneId, int gruppeId = -1, bool druckMerker = false)
    {
        _logger.LogTrace("{Method} ({anlagen} {ebeneId} {gruppeId} {druckMerker})", nameof(LoadGeraeteAsync), anlagen, ebeneId, gruppeId, druckMerker);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Lesen)
            .ConfigureAwait(false);
        var mapperConfig = _mapperConfigurationFactory
            .Create(cfg => cfg.MapWartungGeraete());

        return await _ctx.WartungGeraete.Where(w =>
            anlagen.GetAnlagen(Anlagenart.Wartungshistorie).Contains(w.Ebene.AnlagenNummer))
            .WhereMitDruckMerker(druckMerker)
            .WhereEbene(ebeneId)
            .WhereGruppe(gruppeId)
            .ProjectTo<DtoGeraet>(mapperConfig)
            .OrderBy(g => g.GeraeteId)
            .ToListAsync()
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Public entry for saving one device. It rejects a null DTO before the rights check and
    /// requires the Aendern level. It then looks up the existing device by GeraeteId within the
    /// Anlage through its Ebene; a null result makes the core save insert a new device.
    /// </summary>
    public async Task<int> SaveGeraetAsync(string anlagenNr, DtoGeraet wartungsgeraet)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsgeraet})", nameof(SaveGeraetAsync), anlagenNr, wartungsgeraet);
        if (wartungsgeraet == null)
        {
            throw new AlvedorArgumentException("Gerät ist nicht gefüllt.", nameof(wartungsgeraet));
        }

        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Aendern)
            .ConfigureAwait(false);
        var entity = await _ctx.WartungGeraete.Where(a => a.Ebene.AnlagenNummer == anlagenNr && a.GeraeteId == wartungsgeraet.GeraeteId)
            .FirstOrDefaultAsync()
            .ConfigureAwait(false);
        return await SaveGeraetAsync(wartungsgeraet, entity, anlagenNr).ConfigureAwait(false);
    }
    /// <summary>
    /// Overload for callers that already hold the entity, or null for a new device; it always asks
    /// for the Anlage lock. It makes no rights check of its own, whereas the string overload and
    /// SaveGeraeteAsync check rights before reaching the core save.
    /// </summary>
    public Task<int> SaveGeraetAsync(DtoGeraet wartungsgeraet, WartungGeraete entity, string anlagenNr)
    {
        return SaveGeraetAsync(wartungsgeraet, entity, anlagenNr, false);
    }
    [Obsolete("SkipLockingEnsurance ist nur fuer das Speichern von Geraeten aus dem Stapel-Lieferscheindruck fuer ALVEDOR Interne Prozesse gedacht")]
    private async Task<int> SaveGeraetAsync(DtoGeraet wartungsgeraet, WartungGeraete entity, string anlagenNr, bool skipLockingEnsurance)
    {
        _logger.LogTrace("{Method} ({wartungsgeraet}, {entity},{anlagenNr}, {skipLockingEnsurance})", nameof(SaveGeraetAsync), wartungsgeraet, entity, anlagenNr, skipLockingEnsurance);
        var neuanlage = false;
        if (entity == null)
        {
            entity = new WartungGeraete
            {
                ErfasstUser = _benutzerContext.Anmeldekuerzel,
                ErfasstDatum = DateTime.Now
            };
            neuanlage = true;
        }
        else
        {
            entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
            entity.GeaendertDatum = DateTime.Now;
        }

        // These two track an Ebene change of an existing device so the old Ebene can be checked
        // for removal after commit.
        var pruefeAufLetzteEbene = false;
        var vorherigeEbenenId = KeineEbeneId;

        // The lock, the Ebene and Gruppe writes and the device write all happen before the single
        // Commit, which is only reached when the final SaveChangesAsync succeeds.
        using (var transaction = _ctx.OpenSerializableTransaction())
        {
            if (!skipLockingEnsurance)
            {
                await _wartungLockService.EnsureLockingAsync(anlagenNr, Anlagenart.Wartungshistorie).ConfigureAwait(false);
            }
            try
            {
                SetGeraetEntities(wartungsgeraet, entity);
                var savedEbene = await SaveOrGetGeraetEbeneAsync(anlagenNr, wartungsgeraet.Ebene).ConfigureAwait(false);
                // Only an existing device can leave an Ebene behind. Example: a device stored
                // under Ebene 4 is saved with Ebene "Keller", which resolves to id 9; since 9
                // differs from 4, id 4 is remembered for cleanup.
                if (savedEbene.Id != entity.EbeneId && !neuanlage)
                {
                    vorherigeEbenenId = entity.EbeneId;
                    pruefeAufLetzteEbene = true;
                }

                // Both the navigation and the foreign key are set so the device row points at the
                // resolved Ebene even when it was just created.
                entity.Ebene = savedEbene;
                entity.EbeneId = savedEbene.Id;
                // The Gruppe is bound to the Ebene just resolved before it is looked up, because
                // SaveGeraetGruppeAsync searches and stores Gruppen within that Ebene. A Gruppe
                // with empty Bezeichnung yields null, which leaves the device with GruppeId null.
                wartungsgeraet.Gruppe.EbeneId = entity.Ebene?.Id;
                entity.Gruppe = await SaveGeraetGruppeAsync(anlagenNr, wartungsgeraet.Gruppe).ConfigureAwait(false);
                entity.GruppeId = entity.Gruppe?.Id;

                if (neuanlage)
                {
                    _ctx.WartungGeraete.Add(entity);
                }

                await _ctx.SaveChangesAsync().ConfigureAwait(false);
                transaction.Commit();
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException("Wartungsgeraet konnte nicht gespeichert werden.", ex);
            }
        }

        // Cleanup runs after the commit, so the device already points at the new Ebene and no
        // longer counts toward the old one. DeleteGeraetEbeneAsync removes the old Ebene only if
        // no Gruppe or device is left in it; ids not above zero are skipped.
        if (pruefeAufLetzteEbene && vorherigeEbenenId > 0)
        {
            await DeleteGeraetEbeneAsync(vorherigeEbenenId).ConfigureAwait(false);
        }

        return entity.GeraeteId;
    }
    [Obsolete("Nur INTERN (Sonderfall fuer Wartungswesen)!")]
    public async Task<List<DtoDataSavedResult<int, string>>> SaveGeraeteAsync(string anlagenNr, IList<DtoGeraet> wartungGeraete)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsgeraete})", nameof(SaveGeraeteAsync), anlagenNr, wartungGeraete);

        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSHISTORIE, RechtLevel.Lesen).ConfigureAwait(false);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Aendern).ConfigureAwait(false);

        if (wartungGeraete.Any(p => !p.AnlagenNummer.Equals(anlagenNr, StringComparison.CurrentCultureIgnoreCase)))
        {
            throw new InvalidOperationException("Die Anlagennummer muss in allen Gerätedaten identisch sein!");
        }

        try
        {
            // The id list is used with Contains so that the existing devices of the whole batch
            // are loaded in one query instead of one query per device.
            var ids = wartungGeraete.Select(p => p.GeraeteId).ToList();

            var entities = await _ctx.WartungGeraete.AsQueryable()
                .Where(a => a.Ebene.AnlagenNummer == anlagenNr && ids.Contains(a.GeraeteId))
                .ToListAsync().ConfigureAwait(false);

            List<DtoDataSavedResult<int, string>> result = [];
            foreach (var geraet in wartungGeraete)
            {
                try
                {
                    // A DTO without a matching loaded entity passes null here, which makes the
                    // core save insert it.
                    var geraetId = await SaveGeraetAsync(geraet, entities.FirstOrDefault(x => x.GeraeteId == geraet.GeraeteId), anlagenNr, true)
                        .ConfigureAwait(false);
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultSuccess()) { ClientKey = geraet.GeraeteId, Payload = geraetId.ToString() });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Fehler beim Speichern der Gerätedaten {geraetDataInfo} zu Anlage {anlagenNr}", geraet, anlagenNr);
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultFailure(ex.Message)) { ClientKey = geraet.GeraeteId });
                }
            }
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Fehler beim Speichern der Gerätedaten!");
            throw new AlvedorDataException("Fehler beim Speichern der Gerätedaten!", ex);
        }
    }
    /// <summary>
    /// Deletes a device by GeraeteId without filtering on an Anlage, then tries to remove its
    /// Gruppe and Ebene if they became empty. A missing device raises AlvedorDataException, which
    /// the DbUpdateException handler does not catch. The device removal is saved before the cleanup
    /// runs, as these steps are not wrapped in a transaction.
    /// </summary>
    public async Task DeleteGeraetAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraetAsync), id);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Loeschen)
            .ConfigureAwait(false);
        var entity = await _ctx.WartungGeraete.Where(a => a.GeraeteId == id)
            .FirstOrDefaultAsync()
            .ConfigureAwait(false);

        try
        {
            if (entity == null)
            {
                throw new AlvedorDataException($"Gerät mit der id {id} konnte nicht gefunden werden.");
            }

            _ctx.WartungGeraete.Remove(entity);
            await _ctx.SaveChangesAsync().ConfigureAwait(false);

            // The Gruppe goes before the Ebene because DeleteGeraetEbeneAsync keeps an Ebene that
            // still has Gruppen. In the reverse order, an Ebene whose last Gruppe is about to be
            // removed would be left behind.
            if (entity.GruppeId > 0)
            {
                await DeleteGeraetGruppeAsync(entity.GruppeId.Value).ConfigureAwait(false);
            }

            if (entity.EbeneId > 0)
            {
                await DeleteGeraetEbeneAsync(entity.EbeneId).ConfigureAwait(false);
            }
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException($"WartungsGeraet mit der id {id} kann nicht gelöscht werden.", ex);
        }
    }
    /// <summary>
    /// Saves one article row of a device. The existing row is matched by both Id and GeraeteId, and
    /// a new row is created if none matches. As with the device save, the write runs in a
    /// serializable transaction after the Anlage lock is taken, and a DbUpdateException becomes
    /// AlvedorInvalidOperationException. Returns the Id of the row.
    /// </summary>
    public async Task<int> SaveGeraetArtikelAsync(string anlagenNr, DtoGeraetArtikel wartungsgeraetartikel)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsgeraetartikel})", nameof(SaveGeraetArtikelAsync), anlagenNr, wartungsgeraetartikel);
        if (wartungsgeraetartikel == null)
        {
            throw new AlvedorArgumentException("Artikel ist nicht gefüllt.", nameof(wartungsgeraetartikel));
        }

        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Aendern)
            .ConfigureAwait(false);
        var entity = await _ctx.WartungGeraeteArtikel.Where(a => a.Id == wartungsgeraetartikel.Id && a.GeraeteId == wartungsgeraetartikel.GeraeteId)
            .FirstOrDefaultAsync()
            .ConfigureAwait(false);
        var neuanlage = false;
        if (entity == null)
        {
            entity = new WartungGeraeteArtikel();
            neuanlage = true;
        }

        using var transaction = _ctx.OpenSerializableTransaction();
        await _wartungLockService.EnsureLockingAsync(anlagenNr, Anlagenart.Wartungshistorie).ConfigureAwait(false);
        try
        {
            // The copy includes Id and GeraeteId from the DTO, so a new row is added with the key
            // values the DTO carries.
            SetGeraetArtikelEntities(wartungsgeraetartikel, entity);
            if (neuanlage)
            {
                _ctx.WartungGeraeteArtikel.Add(entity);
            }

            await _ctx.SaveChangesAsync().ConfigureAwait(false);
            transaction.Commit();
            _logger.LogError(new InvalidOperationException(), "Wartungsgeraet konnte nicht gespeichert werden.");
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException("WartungsgeraetArtikel konnte nicht gespeichert werden.", ex);
        }

        return entity.Id;
    }
    /// <summary>
    /// Deletes an article row by Id. A missing row raises AlvedorDataException, which the
    /// DbUpdateException handler does not catch, so it leaves unwrapped.
    /// </summary>
    public async Task DeleteGeraetArtikelAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraetArtikelAsync), id);
        await _rechtService.EnsureZugriffAsync(Recht.WARTUNGSGERAETE, RechtLevel.Loeschen)
            .ConfigureAwait(false);
        var entity = await _ctx.WartungGeraeteArtikel.Where(a => a.Id == id)
            .FirstOrDefaultAsync()
            .ConfigureAwait(false);

        try
        {
            if (entity == null)
            {
                throw new AlvedorDataException($"GeräteArtikel mit der id {id} konnte nicht gefunden werden.");
            }

            _ctx.WartungGeraeteArtikel.Remove(entity);
            await _ctx.SaveChangesAsync().ConfigureAwait(false);
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException($"WartungsGeraetArtikel mit der id {id} kann nicht gelöscht werden.", ex);
        }
    }
    /// <summary>
    /// Copies the device fields from the DTO to the entity, including GeraeteId and the fifty
    /// Benutzer fields. Ebene, Gruppe and audit fields are left alone because the core save sets
    /// them separately.
    /// </summary>
    private static void SetGeraetEntities(DtoGeraet wartungsgeraet, WartungGeraete entity)
    {
        entity.GeraeteId = wartungsgeraet.GeraeteId;
        entity.Baujahr = wartungsgeraet.Baujahr;
        entity.Bauteil = wartungsgeraet.Bauteil;
        entity.Benutzer1 = wartungsgeraet.Benutzer1;
        entity.Benutzer2 = wartungsgeraet.Benutzer2;
        entity.Benutzer3 = wartungsgeraet.Benutzer3;
        entity.Benutzer4 = wartungsgeraet.Benutzer4;
        entity.Benutzer5 = wartungsgeraet.Benutzer5;
        entity.Benutzer6 = wartungsgeraet.Benutzer6;
        entity.Benutzer7 = wartungsgeraet.Benutzer7;
        entity.Benutzer8 = wartungsgeraet.Benutzer8;
        entity.Benutzer9 = wartungsgeraet.Benutzer9;
        entity.Benutzer10 = wartungsgeraet.Benutzer10;
        entity.Benutzer11 = wartungsgeraet.Benutzer11;
        entity.Benutzer12 = wartungsgeraet.Benutzer12;
        entity.Benutzer13 = wartungsgeraet.Benutzer13;
        entity.Benutzer14 = wartungsgeraet.Benutzer14;
        entity.Benutzer15 = wartungsgeraet.Benutzer15;
        entity.Benutzer16 = wartungsgeraet.Benutzer16;
        entity.Benutzer17 = wartungsgeraet.Benutzer17;
        entity.Benutzer18 = wartungsgeraet.Benutzer18;
        entity.Benutzer19 = wartungsgeraet.Benutzer19;
        entity.Benutzer20 = wartungsgeraet.Benutzer20;
        entity.Benutzer21 = wartungsgeraet.Benutzer21;
        entity.Benutzer22 = wartungsgeraet.Benutzer22;
        entity.Benutzer23 = wartungsgeraet.Benutzer23;
        entity.Benutzer24 = wartungsgeraet.Benutzer24;
        entity.Benutzer25 = wartungsgeraet.Benutzer25;
        entity.Benutzer26 = wartungsgeraet.Benutzer26;
        entity.Benutzer27 = wartungsgeraet.Benutzer27;
        entity.Benutzer28 = wartungsgeraet.Benutzer28;
        entity.Benutzer29 = wartungsgeraet.Benutzer29;
        entity.Benutzer30 = wartungsgeraet.Benutzer30;
        entity.Benutzer31 = wartungsgeraet.Benutzer31;
        entity.Benutzer32 = wartungsgeraet.Benutzer32;
        entity.Benutzer33 = wartungsgeraet.Benutzer33;
        entity.Benutzer34 = wartungsgeraet.Benutzer34;
        entity.Benutzer35 = wartungsgeraet.Benutzer35;
        entity.Benutzer36 = wartungsgeraet.Benutzer36;
        entity.Benutzer37 = wartungsgeraet.Benutzer37;
        entity.Benutzer38 = wartungsgeraet.Benutzer38;
        entity.Benutzer39 = wartungsgeraet.Benutzer39;
        entity.Benutzer40 = wartungsgeraet.Benutzer40;
        entity.Benutzer41 = wartungsgeraet.Benutzer41;
        entity.Benutzer42 = wartungsgeraet.Benutzer42;
        entity.Benutzer43 = wartungsgeraet.Benutzer43;
        entity.Benutzer44 = wartungsgeraet.Benutzer44;
        entity.Benutzer45 = wartungsgeraet.Benutzer45;
        entity.Benutzer46 = wartungsgeraet.Benutzer46;
        entity.Benutzer47 = wartungsgeraet.Benutzer47;
        entity.Benutzer48 = wartungsgeraet.Benutzer48;
        entity.Benutzer49 = wartungsgeraet.Benutzer49;
        entity.Benutzer50 = wartungsgeraet.Benutzer50;
        entity.Drucken = wartungsgeraet.Drucken;
        entity.FuehrungsArtikel = wartungsgeraet.FuehrungsArtikel;
        entity.HerkunftPoskey = wartungsgeraet.HerkunftPoskey;
        entity.Hersteller = wartungsgeraet.Hersteller;
        entity.Info = wartungsgeraet.Info;
        entity.Leistung = wartungsgeraet.Leistung;
        entity.Raumzuordnung = wartungsgeraet.Raumzuordnung;
        entity.Seriennummer = wartungsgeraet.Seriennummer;
        entity.Typ = wartungsgeraet.Typ;
        entity.Wartungsminuten = wartungsgeraet.Wartungsminuten;
        entity.Menge = wartungsgeraet.Menge;
        entity.NichtKonvertierbar = wartungsgeraet.NichtKonvertierbar;
    }
    /// <summary>
    /// Copies the article DTO into the entity field by field, keys included.
    /// </summary>
    private static void SetGeraetArtikelEntities(DtoGeraetArtikel artikel, WartungGeraeteArtikel entity)
    {
        entity.Id = artikel.Id;
        entity.GeraeteId = artikel.GeraeteId;
        entity.Artikelart = artikel.Artikelart;
        entity.Artikelnummer = artikel.Artikelnummer;
        entity.Kurztext1 = artikel.Kurztext1;
        entity.Kurztext2 = artikel.Kurztext2;
        entity.Menge = artikel.Menge;
        entity.Mengeneinheit = artikel.Mengeneinheit;
    }
    /// <summary>
    /// Returns the Ebene a device is to be filed under, creating or renaming it as needed. It saves
    /// at once so a new Ebene has its Id before the device refers to it. A null DTO or an empty
    /// Bezeichnung maps to the Anlage's default Ebene, the one with an empty Bezeichnung, which is
    /// created on first use. Every path returns an Ebene, never null.
    /// </summary>
    private async Task<WartungGeraeteEbenen> SaveOrGetGeraetEbeneAsync(string anlagenNr, DtoGeraetEbene wartungsgeraetEbene)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsgeraetEbene})", nameof(SaveOrGetGeraetEbeneAsync), anlagenNr, wartungsgeraetEbene);
        if (wartungsgeraetEbene == null || string.IsNullOrEmpty(wartungsgeraetEbene.Bezeichnung))
        {
            var defaultEbene = await _ctx.WartungGeraeteEbenen.Where(a => a.AnlagenNummer == anlagenNr && string.IsNullOrEmpty(a.Bezeichnung))
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
            if (defaultEbene != null)
            {
                return defaultEbene;
            }

            defaultEbene = new WartungGeraeteEbenen { AnlagenNummer = anlagenNr, Bezeichnung = string.Empty };
            _ctx.WartungGeraeteEbenen.Add(defaultEbene);
            await _ctx.SaveChangesAsync().ConfigureAwait(false);
            return defaultEbene;
        }

        // Example: Id -1 with Bezeichnung "Keller" reuses an existing "Keller" Ebene of the
        // Anlage. Id 0 is above KeineEbeneId and is therefore looked up by id. If the id lookup
        // finds nothing, a new Ebene is created.
        var entity = wartungsgeraetEbene.Id > KeineEbeneId
            ? await _ctx.WartungGeraeteEbenen.Where(a => a.AnlagenNummer == anlagenNr && a.Id == wartungsgeraetEbene.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false)
            : await _ctx.WartungGeraeteEbenen.Where(a => a.AnlagenNummer == anlagenNr && a.Bezeichnung == wartungsgeraetEbene.Bezeichnung)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
        var neuanlage = false;
        if (entity == null)
        {
            entity = new WartungGeraeteEbenen();
            neuanlage = true;
        }

        // For an Ebene found by id, this renames it to the DTO Bezeichnung, which affects every
        // device already filed under it.
        entity.Bezeichnung = wartungsgeraetEbene.Bezeichnung;
        entity.AnlagenNummer = anlagenNr;
        if (neuanlage)
        {
            _ctx.WartungGeraeteEbenen.Add(entity);
        }

        await _ctx.SaveChangesAsync().ConfigureAwait(false);
        return entity;
    }
    /// <summary>
    /// Resolves the Gruppe like the Ebene, except that an empty or missing Bezeichnung gives null
    /// instead of a default. Both lookups are narrowed by WhereGruppenInEbene to the DTO's EbeneId.
    /// The result is saved at once so its Id is available to the device.
    /// </summary>
    private async Task<WartungGeraeteGruppen> SaveGeraetGruppeAsync(string anlagenNr, DtoGeraetGruppe wartungsgeraetGruppe)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsgeraetGruppe})", nameof(SaveGeraetGruppeAsync), anlagenNr, wartungsgeraetGruppe);
        if (wartungsgeraetGruppe == null || string.IsNullOrEmpty(wartungsgeraetGruppe.Bezeichnung))
        {
            return null;
        }

        // A missing EbeneId becomes KeineEbeneId so the .Value calls below cannot fail; that value
        // is then also stored as the Gruppe's EbeneId.
        wartungsgeraetGruppe.EbeneId ??= KeineEbeneId;
        var entity = wartungsgeraetGruppe.Id > KeineEbeneId
            ? await _ctx.WartungGeraeteGruppen.Where(a => a.AnlagenNummer == anlagenNr && a.Id == wartungsgeraetGruppe.Id)
                .WhereGruppenInEbene(wartungsgeraetGruppe.EbeneId.Value)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false)
            : await _ctx.WartungGeraeteGruppen.Where(a => a.AnlagenNummer == anlagenNr && a.Bezeichnung == wartungsgeraetGruppe.Bezeichnung)
                .WhereGruppenInEbene(wartungsgeraetGruppe.EbeneId.Value)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
        var neuanlage = false;
        if (entity == null)
        {
            entity = new WartungGeraeteGruppen();
            neuanlage = true;
        }

        entity.Bezeichnung = wartungsgeraetGruppe.Bezeichnung;
        entity.AnlagenNummer = anlagenNr;
        entity.EbeneId = wartungsgeraetGruppe.EbeneId;
        if (neuanlage)
        {
            _ctx.WartungGeraeteGruppen.Add(entity);
        }

        await _ctx.SaveChangesAsync().ConfigureAwait(false);

        return entity;
    }
    /// <summary>
    /// Removes a Gruppe only if it exists (the first count is 1) and no device refers to it any
    /// more. Example: Gruppe 7 holds devices A and B. After A is deleted the device count is 1 and
    /// the Gruppe stays; after B is deleted it is 0 and the Gruppe is removed. An id that no longer
    /// exists counts 0, so nothing happens.
    /// </summary>
    private async Task DeleteGeraetGruppeAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraetGruppeAsync), id);

        var letzterEintrag = await _ctx.WartungGeraeteGruppen.AsQueryable()
            .Where(a => a.Id == id)
            .CountAsync()
            .ConfigureAwait(false);

        var letzterEintragGerät = await _ctx.WartungGeraete.AsQueryable()
            .Where(a => a.GruppeId == id)
            .CountAsync()
            .ConfigureAwait(false);

        if (letzterEintrag == 1 && letzterEintragGerät == 0)
        {
            var entity = await _ctx.WartungGeraeteGruppen.Where(a => a.Id == id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
            try
            {
                if (entity == null)
                {
                    throw new AlvedorDataException($"Gerätegruppe mit der id {id} konnte nicht gefunden werden.");
                }

                _ctx.WartungGeraeteGruppen.Remove(entity);
                await _ctx.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException($"Letzte Gruppe mit der id {id} kann nicht gelöscht werden.", ex);
            }
        }
    }
    /// <summary>
    /// Same rule for an Ebene, with a third condition: no Gruppe may remain in it, counted by
    /// EbeneId plus the WhereGruppenInEbene filter. Callers invoke it after the device has been
    /// deleted or moved, so that device no longer counts.
    /// </summary>
    private async Task DeleteGeraetEbeneAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraetEbeneAsync), id);

        var letzterEintragEbene = await _ctx.WartungGeraeteEbenen.AsQueryable()
            .Where(a => a.Id == id)
            .CountAsync()
            .ConfigureAwait(false);
        var letzteGruppeInEbene = await _ctx.WartungGeraeteGruppen.AsQueryable()
            .Where(a => a.EbeneId == id)
            .WhereGruppenInEbene(id)
            .CountAsync()
            .ConfigureAwait(false);
        var letzterEintragGerät = await _ctx.WartungGeraete.AsQueryable()
            .Where(a => a.EbeneId == id)
            .CountAsync()
            .ConfigureAwait(false);

        if (letzterEintragEbene == 1 && letzteGruppeInEbene == 0 && letzterEintragGerät == 0)
        {
            var entity = await _ctx.WartungGeraeteEbenen.Where(a => a.Id == id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
            try
            {
                if (entity == null)
                {
                    throw new AlvedorDataException($"GeräteEbene mit der id {id} konnte nicht gefunden werden.");
                }

                _ctx.WartungGeraeteEbenen.Remove(entity);
                await _ctx.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException($"Letzte Ebene mit der id {id} kann nicht gelöscht werden.", ex);
            }
        }
    }
}
