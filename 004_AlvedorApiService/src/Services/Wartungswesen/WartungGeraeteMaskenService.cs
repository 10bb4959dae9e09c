/*
 * Reads, saves and deletes device mask records and their article rows through the shared database
 * context, checking the caller's rights at read, write or delete level before any of the five
 * public operations touches data. Loading projects entities straight to DTOs with a mapper
 * configuration built per call. Saves look a row up by its key, create one when none matches, copy
 * every DTO field across with a private helper and persist. Database update failures in saves and
 * deletes are rethrown as the application's invalid-operation exception, and deletes of unknown
 * keys raise a data exception. Creation and change audit fields are set only on masks, not on
 * article rows.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;
/// <summary>
/// Keeps no state beyond the injected services, so each call depends only on the context's data and
/// the current user.
/// </summary>
internal class WartungGeraeteMaskenService : IWartungGeraeteMaskenService
{
    private readonly ILogger<WartungGeraeteMaskenService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IRechtService _rechtService;

    public WartungGeraeteMaskenService(ILogger<WartungGeraeteMaskenService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory,
        IBenutzerContext benutzerContext, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
    }

    #region Gerätemasken

    public async Task<IEnumerable<DtoGeraetMaske>> LoadGeraeteMaskenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadGeraeteMaskenAsync));

        // The read right is checked before the mapper configuration is built or the table is
        // queried.
        await _rechtService.EnsureZugriffAsync(Recht.Wartung, RechtLevel.Lesend);

        // A fresh configuration is created on each call and registers only the mask mappings,
        // which ProjectTo needs to turn the projection into the query.
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapWartungGeraeteMasken();
        });

        // The projection and the ascending sort by mask id run as part of the database query. An
        // empty table yields an empty list.
        return await _ctx.WartungGeraeteMasken
            .ProjectTo<DtoGeraetMaske>(mapperConfiguration)
            .OrderBy(g => g.GeraeteMaskenId)
            .ToListAsync();
    }

    public async Task<int> SaveGeraeteMaskeAsync(DtoGeraetMaske geraetemaske)
    {
        _logger.LogTrace("{Method} ({geraetemaske})", nameof(SaveGeraeteMaskeAsync), geraetemaske);

        // The null check comes before the rights check, so a null DTO fails with an argument
        // exception even for a caller without write rights.
        if (geraetemaske == null)
        {
            throw new AlvedorArgumentException("Gerätemaske ist nicht gefüllt.", nameof(geraetemaske));
        }

        await _rechtService.EnsureZugriffAsync(Recht.Wartung, RechtLevel.Schreibend);

        // Matching is by mask id alone. A DTO whose id matches no row, such as 0 or the id of a
        // deleted mask, leads to a new entity that takes that id through the helper.
        var entity = await _ctx.WartungGeraeteMasken
            .Where(a => a.GeraeteMaskenId == geraetemaske.GeraeteMaskenId).FirstOrDefaultAsync();

        var hinzufuegen = false;

        if (entity == null)
        {
            // New rows get creation user and time, and existing rows get change user and time.
            // Both use local time from DateTime.Now.
            entity = new WartungGeraeteMasken { ErfasstUser = _benutzerContext.Anmeldekuerzel, ErfasstDatum = DateTime.Now };
            hinzufuegen = true;
        }
        else
        {
            entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
            entity.GeaendertDatum = DateTime.Now;
        }

        try
        {
            // For an existing row, the helper writes back the same mask id it was found by. For a
            // new row, the DTO's id is carried over.
            SetGeraeteMaskenEntities(geraetemaske, entity);

            if (hinzufuegen)
            {
                // Only new entities are added. A found entity is already tracked by the query, so
                // SaveChanges picks up the copied values without an explicit update.
                _ctx.WartungGeraeteMasken.Add(entity);
            }

            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            // Only DbUpdateException is wrapped here. Any other exception from the helper or the
            // save propagates unchanged.
            throw new AlvedorInvalidOperationException($"Gerätemaske {geraetemaske.GeraeteMaskenId} konnte nicht gespeichert werden.", ex);
        }

        // The id is read after SaveChanges, so it is whatever value the entity holds once the save
        // has completed.
        return entity.GeraeteMaskenId;
    }

    public async Task DeleteGeraeteMaskeAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraeteMaskeAsync), id);

        await _rechtService.EnsureZugriffAsync(Recht.Wartung, RechtLevel.Löschen);

        // The entity is loaded first so that a missing id can be reported as a data exception
        // instead of failing inside SaveChanges.
        var entity = await _ctx.WartungGeraeteMasken
            .Where(a => a.GeraeteMaskenId == id).FirstOrDefaultAsync();

        try
        {
            if (entity == null)
            {
                throw new AlvedorDataException($"Gerätemaske mit der id {id} konnte nicht gefunden werden.");
            }

            _ctx.WartungGeraeteMasken.Remove(entity);
            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            // Reached when SaveChanges fails while removing the row. The original exception is
            // kept as the inner exception.
            throw new AlvedorInvalidOperationException($"Gerätemaske mit der id {id} kann nicht gelöscht werden.", ex);
        }
    }

    #endregion | Gerätemasken |

    #region Gerätemaskenartikel

    public async Task<int> SaveGeraeteMaskenArtikelAsync(DtoGeraetMaskenArtikel geraetemaskenartikel)
    {
        _logger.LogTrace("{Method} ({geraetemaskenartikel})", nameof(SaveGeraeteMaskenArtikelAsync), geraetemaskenartikel);

        if (geraetemaskenartikel == null)
        {
            throw new AlvedorArgumentException("Gerätemaskenartikel ist nicht gefüllt.", nameof(geraetemaskenartikel));
        }

        await _rechtService.EnsureZugriffAsync(Recht.Wartung, RechtLevel.Schreibend);

        // Articles are matched on both their own id and the mask id. For example, a DTO with Id 7
        // and mask 3 does not match a stored row with Id 7 and mask 2, so a new entity with those
        // values is added instead of the existing row being changed.
        var entity = await _ctx.WartungGeraeteMaskenArtikel
            .Where(a => a.Id == geraetemaskenartikel.Id
                && a.GeraeteMaskenId == geraetemaskenartikel.GeraeteMaskenId).FirstOrDefaultAsync();

        var hinzufuegen = false;

        if (entity == null)
        {
            // Unlike masks, article rows get no creation or change audit fields.
            entity = new WartungGeraeteMaskenArtikel();
            hinzufuegen = true;
        }

        try
        {
            // Copying happens inside the try, so a failure during SaveChanges after the copy is
            // reported with the DTO's article id.
            SetGeraeteMaskenArtikelEntities(geraetemaskenartikel, entity);

            if (hinzufuegen)
            {
                _ctx.WartungGeraeteMaskenArtikel.Add(entity);
            }

            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException($"Gerätemaskenartikel {geraetemaskenartikel.Id} konnte nicht gespeichert werden.", ex);
        }

        return entity.Id;
    }

    public async Task DeleteGeraeteMaskenArtikelAsync(int id)
    {
        _logger.LogTrace("{Method} ({id})", nameof(DeleteGeraeteMaskenArtikelAsync), id);

        await _rechtService.EnsureZugriffAsync(Recht.Wartung, RechtLevel.Löschen);

        // Deletion matches on the article id alone, without the mask id that saving also requires.
        var entity = await _ctx.WartungGeraeteMaskenArtikel
            .Where(a => a.Id == id).FirstOrDefaultAsync();

        try
        {
            if (entity == null)
            {
                throw new AlvedorDataException($"Gerätemaskenartikel mit der id {id} konnte nicht gefunden werden.");
            }

            _ctx.WartungGeraeteMaskenArtikel.Remove(entity);
            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException($"Gerätemaskenartikel mit der id {id} kann nicht gelöscht werden.", ex);
        }
    }

    #endregion | Gerätemaskenartikel |

    #region Private Methoden

    /// <summary>
    /// Copies every DTO field onto the entity one to one, including the key and the fifty numbered
    /// Benutzer fields. No value is validated, trimmed or null-checked, and the context is not
    /// touched. Both the insert and update paths rely on this single copy, so a field added to the
    /// DTO and entity must be added here to be saved.
    /// </summary>
    private static void SetGeraeteMaskenEntities(DtoGeraetMaske geraetemaske, WartungGeraeteMasken entity)
    {
        entity.GeraeteMaskenId = geraetemaske.GeraeteMaskenId;
        entity.Baujahr = geraetemaske.Baujahr;
        entity.Bauteil = geraetemaske.Bauteil;
        entity.Benutzer1 = geraetemaske.Benutzer1;
        entity.Benutzer2 = geraetemaske.Benutzer2;
        entity.Benutzer3 = geraetemaske.Benutzer3;
        entity.Benutzer4 = geraetemaske.Benutzer4;
        entity.Benutzer5 = geraetemaske.Benutzer5;
        entity.Benutzer6 = geraetemaske.Benutzer6;
        entity.Benutzer7 = geraetemaske.Benutzer7;
        entity.Benutzer8 = geraetemaske.Benutzer8;
        entity.Benutzer9 = geraetemaske.Benutzer9;
        entity.Benutzer10 = geraetemaske.Benutzer10;
        entity.Benutzer11 = geraetemaske.Benutzer11;
        entity.Benutzer12 = geraetemaske.Benutzer12;
        entity.Benutzer13 = geraetemaske.Benutzer13;
        entity.Benutzer14 = geraetemaske.Benutzer14;
        entity.Benutzer15 = geraetemaske.Benutzer15;
        entity.Benutzer16 = geraetemaske.Benutzer16;
        entity.Benutzer17 = geraetemaske.Benutzer17;
        entity.Benutzer18 = geraetemaske.Benutzer18;
        entity.Benutzer19 = geraetemaske.Benutzer19;
        entity.Benutzer20 = geraetemaske.Benutzer20;
        entity.Benutzer21 = geraetemaske.Benutzer21;
        entity.Benutzer22 = geraetemaske.Benutzer22;
        entity.Benutzer23 = geraetemaske.Benutzer23;
        entity.Benutzer24 = geraetemaske.Benutzer24;
        entity.Benutzer25 = geraetemaske.Benutzer25;
        entity.Benutzer26 = geraetemaske.Benutzer26;
        entity.Benutzer27 = geraetemaske.Benutzer27;
        entity.Benutzer28 = geraetemaske.Benutzer28;
        entity.Benutzer29 = geraetemaske.Benutzer29;
        entity.Benutzer30 = geraetemaske.Benutzer30;
        entity.Benutzer31 = geraetemaske.Benutzer31;
        entity.Benutzer32 = geraetemaske.Benutzer32;
        entity.Benutzer33 = geraetemaske.Benutzer33;
        entity.Benutzer34 = geraetemaske.Benutzer34;
        entity.Benutzer35 = geraetemaske.Benutzer35;
        entity.Benutzer36 = geraetemaske.Benutzer36;
        entity.Benutzer37 = geraetemaske.Benutzer37;
        entity.Benutzer38 = geraetemaske.Benutzer38;
        entity.Benutzer39 = geraetemaske.Benutzer39;
        entity.Benutzer40 = geraetemaske.Benutzer40;
        entity.Benutzer41 = geraetemaske.Benutzer41;
        entity.Benutzer42 = geraetemaske.Benutzer42;
        entity.Benutzer43 = geraetemaske.Benutzer43;
        entity.Benutzer44 = geraetemaske.Benutzer44;
        entity.Benutzer45 = geraetemaske.Benutzer45;
        entity.Benutzer46 = geraetemaske.Benutzer46;
        entity.Benutzer47 = geraetemaske.Benutzer47;
        entity.Benutzer48 = geraetemaske.Benutzer48;
        entity.Benutzer49 = geraetemaske.Benutzer49;
        entity.Benutzer50 = geraetemaske.Benutzer50;
        entity.Drucken = geraetemaske.Drucken;
        entity.FuehrungsArtikel = geraetemaske.FuehrungsArtikel;
        entity.HerkunftPoskey = geraetemaske.HerkunftPoskey;
        entity.Hersteller = geraetemaske.Hersteller;
        entity.Info = geraetemaske.Info;
        entity.Leistung = geraetemaske.Leistung;
        entity.Raumzuordnung = geraetemaske.Raumzuordnung;
        entity.Seriennummer = geraetemaske.Seriennummer;
        entity.Typ = geraetemaske.Typ;
        entity.Wartungsminuten = geraetemaske.Wartungsminuten;
        entity.Menge = geraetemaske.Menge;
        entity.Gruppe = geraetemaske.Gruppe;
    }

    /// <summary>
    /// Copies the key pair and all article fields. On the update path, Id and GeraeteMaskenId are
    /// written back unchanged because the lookup matched on both.
    /// </summary>
    private static void SetGeraeteMaskenArtikelEntities(DtoGeraetMaskenArtikel artikel, WartungGeraeteMaskenArtikel entity)
    {
        entity.Id = artikel.Id;
        entity.GeraeteMaskenId = artikel.GeraeteMaskenId;
        entity.Artikelart = artikel.Artikelart;
        entity.Artikelnummer = artikel.Artikelnummer;
        entity.Kurztext1 = artikel.Kurztext1;
        entity.Kurztext2 = artikel.Kurztext2;
        entity.Menge = artikel.Menge;
        entity.Mengeneinheit = artikel.Mengeneinheit;
    }

    #endregion | Private Methoden |
}
