/*
 * Serves a mobile fitter's maintenance work on one plant: it loads a plant's maintenance data,
 * saves batches of measurement and device records, and searches level and group names. Each public
 * method checks access rights through the rights service before it touches data, and hands the
 * storage of single records to the maintenance services. Both save methods run the same steps:
 * check that every record carries the given plant number, lock the plant, load the existing rows
 * for the batch in one query, save each record on its own, and release the lock in a finally
 * block. Per-record failures become result entries rather than exceptions.
 */
using System;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using System.Threading.Tasks;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using System.Linq;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Shared.Dto.Recht;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal class MobilerMonteurWartungService : IMobilerMonteurWartungService
{
    private readonly ILogger<MobilerMonteurWartungService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IWartungVertragService _wartungVertragService;
    private readonly IWartungGeraeteService _wartungGeraeteService;
    private readonly IWartungMessdatenService _wartungMessdatenService;
    private readonly IWartungLockService _wartungLockService;

    public MobilerMonteurWartungService(
        ILogger<MobilerMonteurWartungService> logger,
        IAlvedorContext ctx,
        IRechtService rechtService,
        IWartungVertragService wartungVertragService,
        IWartungGeraeteService wartungGeraeteService,
        IWartungMessdatenService wartungMessdatenService,
        IWartungLockService wartungLockService)
    {
        _logger = logger;
        _ctx = ctx;
        _rechtService = rechtService;
        _wartungVertragService = wartungVertragService;
        _wartungGeraeteService = wartungGeraeteService;
        _wartungMessdatenService = wartungMessdatenService;
        _wartungLockService = wartungLockService;
    }


    /// <summary>
    /// Returns the active contracts for any accepted plant type. Only PV plants also get
    /// next-assignment info, devices and measurement data; for other types those members keep the
    /// DTO's defaults.
    /// </summary>
    public async Task<DtoMobilerMonteurWartungAnlagenInfo> LoadWartungInfosAsync(string anlagennummer, Anlagenart anlagenart)
    {
        _logger.LogTrace("{Method} ({anlagennummer}, {anlagenart})", nameof(LoadWartungInfosAsync), anlagennummer, anlagenart);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung, RechtLevel.Lesen);

        // Rejected before anything is loaded, so callers get an argument error rather than an
        // empty result.
        if (anlagenart is Anlagenart.Unbekannt or Anlagenart.Sonstiges)
            throw new AlvedorArgumentException($"Es wurde eine ungueltige Anlagenart {anlagenart} uebergeben!");

        var result = new DtoMobilerMonteurWartungAnlagenInfo
        {
            Anlagenart = anlagenart,
            Anlagennummer = anlagennummer,
            Vertraege = await _wartungVertragService.LoadAktiveVertraegeAsync(anlagennummer, anlagenart),
        };

        if (anlagenart == Anlagenart.PV)
        {
            // Runs as a synchronous query. The null-conditional yields null when no maintenance
            // plant row has this number, instead of throwing.
            result.NaechsterEinsatzInfo = _ctx.WartungAnlagen.FirstOrDefault(w => w.AnlagenNr == anlagennummer)?.NaechsterEinsatzInfos;
            result.Geraete = await _wartungGeraeteService.LoadGeraeteAsync(anlagennummer, -1, -1);
            result.Messdaten = await _wartungMessdatenService.LoadMessdatenAsync(anlagennummer);
        }

        return result;
    }

    /// <summary>
    /// Needs read access to the base right plus edit access to the measurement right. Returns one
    /// entry per input record, in input order, each tagged with the caller's ClientKey.
    /// </summary>
    public async Task<List<DtoDataSavedResult<int, string>>> SaveWartungMessdatenAsync<T>(string anlagennummer, IList<DtoSaveDataInfo<int, T>>messdaten) where T : DtoMessdaten
    {
        _logger.LogTrace("{Method} ({anlagennummer}, {messdaten})", nameof(SaveWartungMessdatenAsync), anlagennummer, messdaten);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung, RechtLevel.Lesen);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung_Messdaten, RechtLevel.Bearbeiten);

        // Uses a case-insensitive current-culture comparison, so "ab12" matches "AB12". A single
        // mismatching record rejects the whole batch before the lock is taken.
        if (messdaten.Any(p => !p.Payload.AnlagenNummer.Equals(anlagennummer, StringComparison.CurrentCultureIgnoreCase)))
            throw new InvalidOperationException("Die Anlagennummer muss in allen Messdaten identisch sein!");

        // The lock is always taken as PV whatever the plant. Because it is acquired before the
        // try, a failure in LockAnlageAsync itself skips the finally unlock.
        await _wartungLockService.LockAnlageAsync(anlagennummer, Anlagenart.PV, true);
        try
        {
            var ids = messdaten.Select(p => p.Payload.Id).ToList();
            // One query fetches every existing row for the batch's ids on this plant, so the loop
            // below needs no further lookups.
            var entities = await _ctx.WartungMessdaten.Where(a => a.AnlagenNummer == anlagennummer && ids.Contains(a.Id)).ToListAsync();

            var result = new List<DtoDataSavedResult<int, string>>();
            foreach (var messdatenDataInfo in messdaten)
            {
                try
                {
                    // Passes the matching preloaded entity, or null when no row with that Id was
                    // found, and lets the measurement service decide how to store it.
                    var res = await _wartungMessdatenService.SaveMessdatenAsync(messdatenDataInfo.Payload, entities.FirstOrDefault(x => x.Id == messdatenDataInfo.Payload.Id), anlagennummer);
                    // The saved result is returned as its string form, and the ClientKey is echoed
                    // so the caller can pair results with its records.
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultSuccess()) { ClientKey = messdatenDataInfo.ClientKey, Payload = res.ToString() });
                }
                catch (Exception error)
                {
                    // A failed record is logged and reported with its exception message, and the
                    // loop goes on with the next record, so one bad record does not stop the rest.
                    _logger.LogError(error, "Fehler beim Speichern der Messdaten {messdatenDataInfo.Payload} zu Anlage {anlagenNr}", messdatenDataInfo.Payload, anlagennummer);
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultFailure(error.Message)) { ClientKey = messdatenDataInfo.ClientKey });
                }
            }

            return result;
        }
        catch (Exception error)
        {
            // Only errors outside the per-record handling reach this point, such as a failing
            // entity query. They are wrapped in AlvedorDataException, and the finally block still
            // unlocks.
            _logger.LogError(error, "Fehler beim Speichern der Messdaten!");
            throw new AlvedorDataException("Fehler beim Speichern der Messdaten!", error);
        }
        finally
        {
            await _wartungLockService.UnLockAnlageAsync(anlagennummer, Anlagenart.PV, true);
        }
    }


    /// <summary>
    /// Same flow as the measurement save, but for devices keyed by GeraeteId. It needs edit access
    /// to the device/level/group right.
    /// </summary>
    public async Task<List<DtoDataSavedResult<int, string>>> SaveWartungGeraeteAsync<T>(string anlagennummer, IList<DtoSaveDataInfo<int, T>> wartungsgeraete) where T : DtoGeraet
    {
        _logger.LogTrace("{Method} ({anlagennummer}, {wartungsgeraete})", nameof(SaveWartungGeraeteAsync), anlagennummer, wartungsgeraete);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung, RechtLevel.Lesen);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung_GeraetedatenEbenenGruppen, RechtLevel.Bearbeiten);

        if (wartungsgeraete.Any(p => !p.Payload.AnlagenNummer.Equals(anlagennummer, StringComparison.CurrentCultureIgnoreCase)))
            throw new InvalidOperationException("Die Anlagennummer muss in allen Gerätedaten identisch sein!");


        await _wartungLockService.LockAnlageAsync(anlagennummer, Anlagenart.PV, true);
        try
        {
            var ids = wartungsgeraete.Select(p => p.Payload.GeraeteId).ToList();
            // Devices carry no plant number of their own here, so the filter goes through the
            // owning level's AnlagenNummer.
            var entities = await _ctx.WartungGeraete.Where(a => a.Ebene.AnlagenNummer == anlagennummer && ids.Contains(a.GeraeteId)).ToListAsync();
            var result = new List<DtoDataSavedResult<int, string>>();
            foreach (var geraetDataInfo in wartungsgeraete)
            {
                try
                {
                    // Each device is matched to its preloaded entity by GeraeteId; null is passed
                    // when none exists.
                    var res = await _wartungGeraeteService.SaveGeraetAsync(geraetDataInfo.Payload, entities.FirstOrDefault(x => x.GeraeteId == geraetDataInfo.Payload.GeraeteId), anlagennummer);
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultSuccess()) { ClientKey = geraetDataInfo.ClientKey, Payload = res.ToString() });
                }
                catch (Exception error)
                {
                    _logger.LogError(error, "Fehler beim Speichern der Gerätedaten {geraetDataInfo.Payload} zu Anlage {anlagenNr}", geraetDataInfo.Payload, anlagennummer);
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultFailure(error.Message)) { ClientKey = geraetDataInfo.ClientKey });
                }
            }

            return result;
        }
        catch (Exception error)
        {
            _logger.LogError(error, "Fehler beim Speichern der Gerätedaten!");
            throw new AlvedorDataException("Fehler beim Speichern der Gerätedaten!", error);
        }
        finally
        {
            await _wartungLockService.UnLockAnlageAsync(anlagennummer, Anlagenart.PV, true);
        }
    }


    /// <summary>
    /// Returns up to 50 distinct names that match every search term, taken from levels or, for the
    /// group search, from groups under one named level.
    /// </summary>
    public async Task<IEnumerable<string>> SearchBezeichnungAsync(string anlagenNr, string searchTerms, MobMonGeraetedatenSearchTyp searchTyp, string bezeichnungEbene = "")
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {searchTerms}, {serchTyp}, {bezeichnungEbene})", nameof(SearchBezeichnungAsync), anlagenNr, searchTerms, searchTyp.ToString(), bezeichnungEbene);

        // Null or empty terms return an empty list at once, before any rights check or query.
        if (string.IsNullOrEmpty(searchTerms))
            return Array.Empty<string>();

        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung, RechtLevel.Lesen);
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteurWartung_GeraetedatenEbenenGruppen, RechtLevel.Lesen);

        IQueryable<INameable> query;
        switch (searchTyp)
        {
            case MobMonGeraetedatenSearchTyp.Ebene:
                query = _ctx.WartungGeraeteEbenen.Where(w => w.AnlagenNummer == anlagenNr).AsQueryable();
                // Splits on single spaces and adds one Contains filter per term, so every term
                // must occur. For example, "Dach Sued" keeps only names that contain both "Dach"
                // and "Sued".
                query = searchTerms.Split(" ").Aggregate(query, (current, term) => current.Where(a => a.Bezeichnung.Contains(term)));
                break;
            case MobMonGeraetedatenSearchTyp.Gruppe:
                // The group search needs the exact level name; if no level on this plant has it,
                // the result is empty instead of an error.
                var eintrag = await _ctx.WartungGeraeteEbenen.FirstOrDefaultAsync(e => e.AnlagenNummer == anlagenNr && e.Bezeichnung == bezeichnungEbene);
                if (eintrag == null)
                {
                    return Array.Empty<string>();
                }
                // WhereGruppenInEbene narrows the plant's groups by the found level's Id before
                // the term filters are added.
                query = _ctx.WartungGeraeteGruppen.Where(w => w.AnlagenNummer == anlagenNr).WhereGruppenInEbene(eintrag.Id).AsQueryable();
                query = searchTerms.Split(" ").Aggregate(query, (current, term) => current.Where(a => a.Bezeichnung.Contains(term)));
                break;
            default:
                throw new AlvedorArgumentException("SearchTyp muss Ebene oder Gruppe entsprechen.");
        }

        // Distinct is applied before Take, so the 50 are unique names. No ordering is given, so
        // the database decides which names make the cut.
        return await query.Select(a => a.Bezeichnung).Distinct().Take(50).ToListAsync();
    }
}
