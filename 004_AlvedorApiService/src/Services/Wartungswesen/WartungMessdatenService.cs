/*
 * Reads, saves and deletes maintenance measurement records (WartungMessdaten) for plants
 * identified by a plant number. Each public method first asks IRechtService for the
 * measurement-entry right at the level it needs: read for loads, edit for the plant-number save,
 * delete for deletes. Loads project entities straight to DtoMessdaten inside the query, using an
 * AutoMapper configuration built on each call. A save by plant number looks up the existing record
 * and hands it to the entity overload. That overload stamps the audit fields, opens a transaction,
 * checks the plant lock, copies the DTO fields onto the entity and commits. Database update
 * failures on save and delete are rethrown as AlvedorInvalidOperationException with the original
 * as inner exception.
 */
using System.Transactions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungMessdatenService : IWartungMessdatenService
{
    private readonly ILogger<WartungMessdatenService> _logger;
    /// <summary>
    /// Data context used by all queries and saves of an instance; the save overload writes the
    /// changes it tracks inside the transaction it opens.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    /// <summary>
    /// Used only by the save path, per plant number, after the transaction has been opened.
    /// </summary>
    private readonly IWartungLockService _wartungLockService;
    /// <summary>
    /// Supplies the login short name written into ErfasstUser for new records or GeaendertUser for
    /// updates.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    private readonly IRechtService _rechtService;

    public WartungMessdatenService(ILogger<WartungMessdatenService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IWartungLockService wartungLockService, IBenutzerContext benutzerContext, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _wartungLockService = wartungLockService;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
    }

    /// <summary>
    /// Returns every record of one plant, newest Datum first, and records with equal Datum highest
    /// Id first. For two entries on the same day with Ids 5 and 9 the order is 9, then 5. An
    /// unknown plant number yields an empty list.
    /// </summary>
    public async Task<IEnumerable<DtoMessdaten>> LoadMessdatenAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadMessdatenAsync), anlagenNr);

        // The read right is awaited before the mapping and the query are built.
        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeEingabeMessdaten, RechtLevel.Lesen);

        var config = _mapperConfigurationFactory.CreateMap<WartungMessdaten, DtoMessdaten>();

        // ProjectTo turns the mapping into the select, so only DTO columns are read and no
        // entities are tracked; the sorting that follows is on DTO properties the provider still
        // translates.
        var projekt = await _ctx.WartungMessdaten
            .Where(w => w.AnlagenNummer == anlagenNr)
            .ProjectTo<DtoMessdaten>(config)
            .OrderByDescending(w => w.Datum)
            .ThenByDescending(w => w.Id)
            .ToListAsync();

        return projekt;
    }

    /// <summary>
    /// Batch variant for several plants: Contains becomes an IN filter, so an empty list returns no
    /// rows. Results are sorted by Id ascending only, not by date, so records of different plants
    /// are interleaved in that order.
    /// </summary>
    public async Task<IEnumerable<DtoMessdaten>> LoadMessdatenAsync(IList<string> anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadMessdatenAsync), anlagenNr);

        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeEingabeMessdaten, RechtLevel.Lesen);

        var config = _mapperConfigurationFactory.CreateMap<WartungMessdaten, DtoMessdaten>();

        var projekt = await _ctx.WartungMessdaten
            .Where(w => anlagenNr.Contains(w.AnlagenNummer))
            .ProjectTo<DtoMessdaten>(config)
            .OrderBy(w => w.Id)
            .ToListAsync();

        return projekt;
    }

    /// <summary>
    /// Saves one record of the given plant, updating or creating it, and returns the Id of the
    /// saved record.
    /// </summary>
    public async Task<int> SaveMessdatenAsync(string anlagenNr, DtoMessdaten wartungsmessdaten)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {wartungsmessdaten})", nameof(SaveMessdatenAsync), anlagenNr, wartungsmessdaten);

        // A null DTO is rejected before the rights check and before any database access.
        if (wartungsmessdaten == null) throw new AlvedorArgumentException("Messdaten sind nicht gefüllt.", nameof(wartungsmessdaten));

        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeEingabeMessdaten, RechtLevel.Bearbeiten);

        // The match needs both the DTO's Id and the plant number. If no record has that Id under
        // this plant, for instance an Id of 0 or one belonging to another plant, the overload
        // below creates a new record instead of updating.
        var wartung = await _ctx.WartungMessdaten.Where(a => a.AnlagenNummer == anlagenNr && a.Id == wartungsmessdaten.Id)
            .FirstOrDefaultAsync();

        return await SaveMessdatenAsync(wartungsmessdaten, wartung, anlagenNr);
    }

    /// <summary>
    /// Creates or updates through a caller-supplied entity, where null means a new record. This
    /// overload makes no rights check and no null check of wartungsmessdaten itself; the string
    /// overload does both before calling it.
    /// </summary>
    public async Task<int> SaveMessdatenAsync(DtoMessdaten wartungsmessdaten, WartungMessdaten? entity, string anlagenNummer)
    {
        _logger.LogTrace("{Method} ({wartungsmessdaten}, {entity})", nameof(SaveMessdatenAsync), wartungsmessdaten, entity);

        // Records whether the entity must be added to the set. An entity loaded through this
        // context, as in the string overload, is already tracked, so SaveChangesAsync alone writes
        // its changes.
        bool neuanlage = false;
        // Neuanlage
        if (entity == null)
        {
            // Only the creation audit fields are set on a new record, and the change fields stay
            // unset. DateTime.Now stores local server time.
            entity = new WartungMessdaten
            {
                ErfasstUser = _benutzerContext.Anmeldekuerzel,
                ErfasstDatum = DateTime.Now
            };
            neuanlage = true;
        }
        else
        {
            // For updates only the change audit fields are overwritten. ErfasstUser and
            // ErfasstDatum keep their stored values because SetMessdatenEntities never touches
            // audit fields.
            entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
            entity.GeaendertDatum = DateTime.Now;
        }

        // The transaction is opened before the lock check and the field copy, and is disposed by
        // using when the method leaves. Commit is reached only after SaveChangesAsync has
        // succeeded.
        using var transaction = _ctx.OpenSerializableTransaction();

        // The lock check for this plant number and Anlagenart.Wartung_Kwartalsmessdaten sits
        // outside the try, so anything it raises propagates unwrapped. By then the audit fields
        // are already set on the entity.
        await _wartungLockService.EnsureLockingAsync(anlagenNummer, Anlagenart.Wartung_Kwartalsmessdaten);

        try
        {
            // Copies the plant number and data fields onto the entity; the entity's Id is never
            // taken from the DTO.
            SetMessdatenEntities(anlagenNummer, wartungsmessdaten, entity);
            if (neuanlage)
            {
                _ctx.WartungMessdaten.Add(entity);
            }
            
            await _ctx.SaveChangesAsync();
            
            transaction.Commit();
        }
        catch (DbUpdateException e)
        {
            // Only DbUpdateException is translated, and other failures propagate unchanged.
            // Leaving by either path skips Commit.
            throw new AlvedorInvalidOperationException($"Die Wartungsmessdaten konnte nicht gespeichert werden.", e); ;
        }

        // Read after the save, so for a new record it is whatever value the entity holds once
        // SaveChangesAsync has run.
        return entity.Id;
    }

    /// <summary>
    /// Deletes by Id alone, whatever the plant number, and requires the delete right.
    /// </summary>
    public async Task DeleteMessdatenAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteMessdatenAsync), id);

        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeEingabeMessdaten, RechtLevel.Löschen);

        // The lookup runs before the try, so errors from this query are not translated.
        var a = await _ctx.WartungMessdaten.Where(a => a.Id == id).FirstOrDefaultAsync();
        try
        {
            if (a != null)
            {
                _ctx.WartungMessdaten.Remove(a);
                await _ctx.SaveChangesAsync();
            }
            else
            {
                // The not-found case is raised inside the try, but the catch handles only
                // DbUpdateException, so this exception reaches the caller as it is.
                throw new AlvedorDataException($"Messdaten mit der id {id} konnte nicht gefunden werden.");

            }
        }
        catch (DbUpdateException e)
        {
            // A DbUpdateException from SaveChangesAsync becomes AlvedorInvalidOperationException,
            // with the original kept as the inner exception.
            throw new AlvedorInvalidOperationException($"WartungsMssdaten mit der id {id} kann nicht gelöscht werden.", e);
        }
    }

    /// <summary>
    /// Overwrites the plant number, the descriptive fields and the fifty numbered type and value
    /// fields with the DTO values as given, so a save replaces the record's data rather than
    /// merging it. Id and the audit fields are left alone. messdaten is dereferenced without a
    /// check; on the string path null was already rejected.
    /// </summary>
    private static void SetMessdatenEntities(string anlagenNr, DtoMessdaten? messdaten, WartungMessdaten entity)
    {
        entity.AnlagenNummer = anlagenNr;

        entity.Art = messdaten.Art;
        entity.Beschreibung = messdaten.Beschreibung;
        entity.Benutzer = messdaten.Benutzer;
        entity.Herkunft = messdaten.Herkunft;
        entity.HerkunftId = messdaten.HerkunftId;
        entity.Datum = messdaten.Datum;

        // Type fields run from 01 to 50 and are numbered the same way as the Messwert block below.
        entity.MesswertTyp01 = messdaten.MesswertTyp01;
        entity.MesswertTyp02 = messdaten.MesswertTyp02;
        entity.MesswertTyp03 = messdaten.MesswertTyp03;
        entity.MesswertTyp04 = messdaten.MesswertTyp04;
        entity.MesswertTyp05 = messdaten.MesswertTyp05;
        entity.MesswertTyp06 = messdaten.MesswertTyp06;
        entity.MesswertTyp07 = messdaten.MesswertTyp07;
        entity.MesswertTyp08 = messdaten.MesswertTyp08;
        entity.MesswertTyp09 = messdaten.MesswertTyp09;
        entity.MesswertTyp10 = messdaten.MesswertTyp10;
        entity.MesswertTyp11 = messdaten.MesswertTyp11;
        entity.MesswertTyp12 = messdaten.MesswertTyp12;
        entity.MesswertTyp13 = messdaten.MesswertTyp13;
        entity.MesswertTyp14 = messdaten.MesswertTyp14;
        entity.MesswertTyp15 = messdaten.MesswertTyp15;
        entity.MesswertTyp16 = messdaten.MesswertTyp16;
        entity.MesswertTyp17 = messdaten.MesswertTyp17;
        entity.MesswertTyp18 = messdaten.MesswertTyp18;
        entity.MesswertTyp19 = messdaten.MesswertTyp19;
        entity.MesswertTyp20 = messdaten.MesswertTyp20;
        entity.MesswertTyp21 = messdaten.MesswertTyp21;
        entity.MesswertTyp22 = messdaten.MesswertTyp22;
        entity.MesswertTyp23 = messdaten.MesswertTyp23;
        entity.MesswertTyp24 = messdaten.MesswertTyp24;
        entity.MesswertTyp25 = messdaten.MesswertTyp25;
        entity.MesswertTyp26 = messdaten.MesswertTyp26;
        entity.MesswertTyp27 = messdaten.MesswertTyp27;
        entity.MesswertTyp28 = messdaten.MesswertTyp28;
        entity.MesswertTyp29 = messdaten.MesswertTyp29;
        entity.MesswertTyp30 = messdaten.MesswertTyp30;
        entity.MesswertTyp31 = messdaten.MesswertTyp31;
        entity.MesswertTyp32 = messdaten.MesswertTyp32;
        entity.MesswertTyp33 = messdaten.MesswertTyp33;
        entity.MesswertTyp34 = messdaten.MesswertTyp34;
        entity.MesswertTyp35 = messdaten.MesswertTyp35;
        entity.MesswertTyp36 = messdaten.MesswertTyp36;
        entity.MesswertTyp37 = messdaten.MesswertTyp37;
        entity.MesswertTyp38 = messdaten.MesswertTyp38;
        entity.MesswertTyp39 = messdaten.MesswertTyp39;
        entity.MesswertTyp40 = messdaten.MesswertTyp40;
        entity.MesswertTyp41 = messdaten.MesswertTyp41;
        entity.MesswertTyp42 = messdaten.MesswertTyp42;
        entity.MesswertTyp43 = messdaten.MesswertTyp43;
        entity.MesswertTyp44 = messdaten.MesswertTyp44;
        entity.MesswertTyp45 = messdaten.MesswertTyp45;
        entity.MesswertTyp46 = messdaten.MesswertTyp46;
        entity.MesswertTyp47 = messdaten.MesswertTyp47;
        entity.MesswertTyp48 = messdaten.MesswertTyp48;
        entity.MesswertTyp49 = messdaten.MesswertTyp49;
        entity.MesswertTyp50 = messdaten.MesswertTyp50;

        entity.Messwert01 = messdaten.Messwert01;
        entity.Messwert02 = messdaten.Messwert02;
        entity.Messwert03 = messdaten.Messwert03;
        entity.Messwert04 = messdaten.Messwert04;
        entity.Messwert05 = messdaten.Messwert05;
        entity.Messwert06 = messdaten.Messwert06;
        entity.Messwert07 = messdaten.Messwert07;
        entity.Messwert08 = messdaten.Messwert08;
        entity.Messwert09 = messdaten.Messwert09;
        entity.Messwert10 = messdaten.Messwert10;
        entity.Messwert11 = messdaten.Messwert11;
        entity.Messwert12 = messdaten.Messwert12;
        entity.Messwert13 = messdaten.Messwert13;
        entity.Messwert14 = messdaten.Messwert14;
        entity.Messwert15 = messdaten.Messwert15;
        entity.Messwert16 = messdaten.Messwert16;
        entity.Messwert17 = messdaten.Messwert17;
        entity.Messwert18 = messdaten.Messwert18;
        entity.Messwert19 = messdaten.Messwert19;
        entity.Messwert20 = messdaten.Messwert20;
        entity.Messwert21 = messdaten.Messwert21;
        entity.Messwert22 = messdaten.Messwert22;
        entity.Messwert23 = messdaten.Messwert23;
        entity.Messwert24 = messdaten.Messwert24;
        entity.Messwert25 = messdaten.Messwert25;
        entity.Messwert26 = messdaten.Messwert26;
        entity.Messwert27 = messdaten.Messwert27;
        entity.Messwert28 = messdaten.Messwert28;
        entity.Messwert29 = messdaten.Messwert29;
        entity.Messwert30 = messdaten.Messwert30;
        entity.Messwert31 = messdaten.Messwert31;
        entity.Messwert32 = messdaten.Messwert32;
        entity.Messwert33 = messdaten.Messwert33;
        entity.Messwert34 = messdaten.Messwert34;
        entity.Messwert35 = messdaten.Messwert35;
        entity.Messwert36 = messdaten.Messwert36;
        entity.Messwert37 = messdaten.Messwert37;
        entity.Messwert38 = messdaten.Messwert38;
        entity.Messwert39 = messdaten.Messwert39;
        entity.Messwert40 = messdaten.Messwert40;
        entity.Messwert41 = messdaten.Messwert41;
        entity.Messwert42 = messdaten.Messwert42;
        entity.Messwert43 = messdaten.Messwert43;
        entity.Messwert44 = messdaten.Messwert44;
        entity.Messwert45 = messdaten.Messwert45;
        entity.Messwert46 = messdaten.Messwert46;
        entity.Messwert47 = messdaten.Messwert47;
        entity.Messwert48 = messdaten.Messwert48;
        entity.Messwert49 = messdaten.Messwert49;
        entity.Messwert50 = messdaten.Messwert50;
    }
}
