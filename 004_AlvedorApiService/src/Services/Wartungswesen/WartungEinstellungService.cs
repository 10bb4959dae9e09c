/*
 * Reads and writes maintenance settings for the current client and manages three lookup tables:
 * address assignment roles, logbook types and measurement data types. The settings are one JSON
 * document stored through the base data service under a fixed key. On load, missing or partial
 * content is filled with generated defaults, and the start priorities are always fetched from
 * their own service. On save, the whole object is serialized back, and an id of 0 means the stored
 * record's id must be looked up first. Each lookup table has the same three operations: list
 * ordered by id, bulk upsert in one serializable transaction, and delete by id.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungEinstellungService(
    ILogger<WartungEinstellungService> logger,
    IGrunddatenService grunddatenService,
    IAlvedorContext ctx,
    IBenutzerContext benutzerContext,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IWartungAntrittPrioritaetService wartungAntrittPrioritaetService)
    : IWartungEinstellungService
{
    /// <summary>
    /// Key under which the settings JSON is stored per client; load, id lookup and save all use it.
    /// </summary>
    private const string SettingsKey = "WW2Settings";

    /// <summary>
    /// 0 is the id sent to callers when no record exists yet. The three limits seed each new info
    /// limit entry: green up to 4, yellow up to 10, red from 11. The value 10 is also reused as the
    /// contract field count and as the stored type value.
    /// </summary>
    private const int
        DefaultGrunddatenId = 0,
        InitialGrenzeGruenBis = 4,
        InitialGrenzeGelbBis = 10,
        InitialGrenzeRotAb = 11;

    /// <summary>
    /// Returns the id and content together so the caller can pass the id back to
    /// SaveEinstellungenAsync. Without a stored record the id is 0.
    /// </summary>
    public async Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync()
    {
        logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));

        var grunddaten = await grunddatenService.LoadMandantenBezogenAsync(SettingsKey, benutzerContext.Mandant);
        // No stored record, or JSON that deserializes to null (for example the literal "null"),
        // both end in a freshly built default object.
        var deserialized =
            grunddaten is null
                ? CreateNewEinstellungen()
                : JsonConvert.DeserializeObject<DtoEinstellungen>(grunddaten.GrdInhalt);
        deserialized ??= CreateNewEinstellungen();

        // Extends short device field lists to 50 entries by appending generated fields with
        // indexes 21 to 50. For example, a stored list of 20 entries comes back with 50. Lists
        // with more than 20 entries are left as they are.
        if (deserialized.BenutzerfeldEinstellungenGeraete.Count() <= 20)
        {
            var alleBenutzerfeldEinstellungen = deserialized.BenutzerfeldEinstellungenGeraete.ToList();
            alleBenutzerfeldEinstellungen.AddRange(GetBenutzerfeldEinstellungen(30, 21));
            deserialized.BenutzerfeldEinstellungenGeraete = alleBenutzerfeldEinstellungen;
        }

        var grunddatenTransfer = new DtoGrunddatenTransfer<DtoEinstellungen>
        {
            Id = grunddaten?.Id ?? DefaultGrunddatenId,
            Grunddaten = deserialized
        };

        // Older content without info limits gets one default entry per InfoGrenzeTyp value. A
        // non-empty list is kept unchanged, even if some enum values have no entry.
        if (!grunddatenTransfer.Grunddaten.InfoGrenzeEinstellungen.Any())
        {
            grunddatenTransfer.Grunddaten.InfoGrenzeEinstellungen = CreateNewEinstellungenInfoGrenzen();
        }
        
        // Start priorities are always replaced with the current data from their own service,
        // whatever the JSON held under this property.
        grunddatenTransfer.Grunddaten.AntrittPrioritaeten = await wartungAntrittPrioritaetService.LoadPrioritaetenAsync();

        return grunddatenTransfer;
    }

    /// <summary>
    /// Stores the given settings as the complete new JSON content and returns the record id
    /// reported by the base data service. Callers may pass 0 when they have no id.
    /// </summary>
    public async Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen)
    {
        logger.LogTrace("{Method} ()", nameof(SaveEinstellungenAsync));

        // The id lookup and the save run inside one serializable transaction, so both work on the
        // same consistent state.
        using var tx = ctx.OpenSerializableTransaction();

        // 0 is the value LoadEinstellungenAsync returns when nothing was stored. In that case the
        // id is resolved by key and client here, so a record stored in the meantime is found
        // before saving.
        if (grunddatenId == DefaultGrunddatenId)
        {
            grunddatenId = await grunddatenService.LoadIdByGrdSchluesselAsync(SettingsKey, benutzerContext.Mandant);
        }

        // The whole object is serialized, including any start priorities it carries, and replaces
        // the previous content completely.
        var serialized = JsonConvert.SerializeObject(einstellungen);
        var grunddatenTransfer = new DtoGrunddaten
        {
            Id = grunddatenId,
            Benutzer = benutzerContext.Anmeldekuerzel,
            GrdInhalt = serialized,
            GrdNummer = SettingsKey,
            Mandant = benutzerContext.Mandant,
            Typ = (GrunddatenTyp)InitialGrenzeGelbBis
        };
        grunddatenId = await grunddatenService.SaveAsync(grunddatenTransfer);

        // Commit only after SaveAsync returns. If SaveAsync throws, Commit is never reached.
        tx.Commit();
        return grunddatenId;
    }

    /// <summary>
    /// ProjectTo turns the mapping into the query's select clause, so only the mapped columns are
    /// read. The list is ordered by id.
    /// </summary>
    public async Task<IEnumerable<DtoAdresszuordnungArt>> LoadAdresszuordnungArtenAsync()
    {
        logger.LogTrace("{Method} ()", nameof(LoadAdresszuordnungArtenAsync));

        var config = mapperConfigurationFactory.CreateMap<WartungAdresszuordnungArten, DtoAdresszuordnungArt>();

        return await ctx.WartungAdresszuordnungArten
            .OrderBy(a => a.Id)
            .ProjectTo<DtoAdresszuordnungArt>(config)
            .ToListAsync();
    }

    /// <summary>
    /// Inserts entries without an id and updates entries with an id. Entries missing from the input
    /// stay in the table, because this method never deletes. All changes are written by one
    /// SaveChangesAsync call.
    /// </summary>
    public async Task SaveAdresszuordnungArtenAsync(IEnumerable<DtoAdresszuordnungArt> rollen)
    {
        logger.LogTrace("{Method} ({rollen})", nameof(SaveAdresszuordnungArtenAsync), rollen);

        var rollenList = rollen.ToList();

        // Before any change, every id sent by the caller must exist. The database count of
        // matching rows is compared with the number of ids given. Duplicate ids also fail: the
        // input [3, 3] gives a database count of 1 against 2 ids, so the exception is thrown.
        var zuPruefendeArten = rollenList.Where(a => a.Id.HasValue).Select(a => a.Id);
        var bestehendeRollenAnzahl = ctx.WartungAdresszuordnungArten
            .Where(w => zuPruefendeArten.Contains(w.Id))
            .Count();
        if (bestehendeRollenAnzahl != zuPruefendeArten.Count())
        {
            throw new AlvedorDataException("Eine angeforderte bestehende Rolle konnte nicht gefunden werden.");
        }

        // The transaction starts only after validation, so a failed check writes nothing.
        using var transaction = ctx.OpenSerializableTransaction();

        foreach (var rolle in rollenList)
        {
            if (rolle.Id is null)
            {
                // New rows get their id from the database when SaveChangesAsync runs after the
                // loop.
                var roleDb = new WartungAdresszuordnungArten { Rolle = rolle.Rolle, StandardRolle = rolle.StandardRolle };
                ctx.WartungAdresszuordnungArten.Add(roleDb);
            }
            else
            {
                // FirstAsync does not return null here because the check above confirmed that
                // every given id exists.
                var roleDb = await ctx.WartungAdresszuordnungArten.Where(r => r.Id == rolle.Id).FirstAsync();
                roleDb.Rolle = rolle.Rolle;
                roleDb.StandardRolle = rolle.StandardRolle;
            }
        }

        await ctx.SaveChangesAsync();
        transaction.Commit();
    }

    /// <summary>
    /// Deletes a single role. Only roles whose StandardRolle flag is false can be deleted.
    /// </summary>
    public async Task DeleteAdresszuordnungArtAsync(int id)
    {
        logger.LogTrace("{Method} ({id})", nameof(DeleteAdresszuordnungArtAsync), id);

        // One query covers both conditions, so an unknown id and a standard role lead to the same
        // argument exception.
        var article = await ctx.WartungAdresszuordnungArten
            .Where(r => r.Id == id)
            .Where(r => r.StandardRolle == false)
            .FirstOrDefaultAsync();

        if (article is null)
        {
            throw new AlvedorArgumentException("Rolle ist nicht benutzerdefiniert oder nicht vorhanden und kann daher nicht gelöscht werden.");
        }

        // A DbUpdateException, raised when the database rejects the delete, is rethrown as an
        // invalid-operation exception naming the id, with the original kept as the inner
        // exception.
        try
        {
            ctx.WartungAdresszuordnungArten.Remove(article);
            await ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException(
                message: $"Rolle {id} kann nicht gelöscht werden.",
                innerException: ex);
        }
    }

    /// <summary>
    /// Same read pattern as for roles: ordered by id and projected through the mapping in the
    /// query.
    /// </summary>
    public async Task<IEnumerable<DtoLogbuchArt>> LoadLogbuchArtenAsync()
    {
        logger.LogTrace("{Method}", nameof(LoadLogbuchArtenAsync));

        var config = mapperConfigurationFactory.CreateMap<WartungLogbuchArten, DtoLogbuchArt>();

        return await ctx.WartungLogbuchArten
            .OrderBy(a => a.Id)
            .ProjectTo<DtoLogbuchArt>(config)
            .ToListAsync();
    }

    /// <summary>
    /// Same upsert flow as for roles: validate existing ids, open the transaction, then add or
    /// update each entry and save once. Only the Art text is carried over.
    /// </summary>
    public async Task SaveLogbuchArtenAsync(IEnumerable<DtoLogbuchArt> arten)
    {
        logger.LogTrace("{Method} ({arten})", nameof(SaveLogbuchArtenAsync), arten);

        var artenList = arten.ToList();

        // The id count must match the rows found. An unknown or duplicated id aborts the call
        // before the transaction starts.
        var zuPruefendeArten = artenList.Where(a => a.Id.HasValue).Select(a => a.Id);
        var bestehendeArtenAnzahl = ctx.WartungLogbuchArten
            .Where(w => zuPruefendeArten.Contains(w.Id))
            .Count();
        if (bestehendeArtenAnzahl != zuPruefendeArten.Count())
        {
            throw new AlvedorDataException("Eine angeforderte bestehende Art konnte nicht gefunden werden.");
        }

        using var transaction = ctx.OpenSerializableTransaction();

        foreach (var art in artenList)
        {
            if (art.Id is null)
            {
                var artDb = new WartungLogbuchArten { Art = art.Art };
                ctx.WartungLogbuchArten.Add(artDb);
            }
            else
            {
                var artDb = await ctx.WartungLogbuchArten.Where(r => r.Id == art.Id).FirstAsync();
                artDb.Art = art.Art;
            }
        }

        await ctx.SaveChangesAsync();
        transaction.Commit();
    }

    /// <summary>
    /// Deletes a logbook type if it exists. Unlike roles, an unknown id does nothing and throws no
    /// exception.
    /// </summary>
    public async Task DeleteLogbuchArtAsync(int id)
    {
        logger.LogTrace("{Method} ({id})", nameof(DeleteLogbuchArtAsync), id);

        var article = await ctx.WartungLogbuchArten.Where(r => r.Id == id).FirstOrDefaultAsync();

        // A delete the database rejects with DbUpdateException is rethrown with the id in the
        // message.
        try
        {
            if (article is not null)
            {
                ctx.WartungLogbuchArten.Remove(article);
                await ctx.SaveChangesAsync();
            }
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException(
                message: $"Art {id} kann nicht gelöscht werden.",
                innerException: ex);
        }
    }

    /// <summary>
    /// Same read pattern as the other lookup tables, ordered by id.
    /// </summary>
    public async Task<IEnumerable<DtoMessdatenArt>> LoadMessdatenArtenAsync()
    {
        logger.LogTrace("{Method}", nameof(LoadMessdatenArtenAsync));

        var config = mapperConfigurationFactory.CreateMap<WartungMessdatenArten, DtoMessdatenArt>();

        return await ctx.WartungMessdatenArten
            .OrderBy(a => a.Id)
            .ProjectTo<DtoMessdatenArt>(config)
            .ToListAsync();
    }

    /// <summary>
    /// Upserts measurement data types like the other lookup tables. Each type carries 50
    /// measurement type fields, which are copied one by one in both branches below.
    /// </summary>
    public async Task SaveMessdatenArtenAsync(IEnumerable<DtoMessdatenArt> arten)
    {
        logger.LogTrace("{Method} ({arten})", nameof(SaveMessdatenArtenAsync), arten);

        var artenList = arten.ToList();

        // Every given id must exist and appear only once, otherwise the data exception is thrown
        // before anything is written.
        var zuPruefendeArten = artenList.Where(a => a.Id.HasValue).Select(a => a.Id);
        var bestehendeArtenAnzahl = ctx.WartungMessdatenArten
            .Where(w => zuPruefendeArten.Contains(w.Id))
            .Count();
        if (bestehendeArtenAnzahl != zuPruefendeArten.Count())
        {
            throw new AlvedorDataException("Eine angeforderte bestehende Art konnte nicht gefunden werden.");
        }

        using var transaction = ctx.OpenSerializableTransaction();

        foreach (var art in artenList)
        {
            if (art.Id is null)
            {
                // New rows copy Art and all 50 measurement type fields. A field added to the
                // entity must be added here and in the update branch, or it stays unset.
                var artDb = new WartungMessdatenArten
                {
                    Art = art.Art,
                    MesswertTyp01 = art.MesswertTyp01   ,
                    MesswertTyp02 = art.MesswertTyp02   ,
                    MesswertTyp03 = art.MesswertTyp03   ,
                    MesswertTyp04 = art.MesswertTyp04   ,
                    MesswertTyp05 = art.MesswertTyp05   ,
                    MesswertTyp06 = art.MesswertTyp06   ,
                    MesswertTyp07 = art.MesswertTyp07   ,
                    MesswertTyp08 = art.MesswertTyp08   ,
                    MesswertTyp09 = art.MesswertTyp09   ,
                    MesswertTyp10 = art.MesswertTyp10   ,
                    MesswertTyp11 = art.MesswertTyp11   ,
                    MesswertTyp12 = art.MesswertTyp12   ,
                    MesswertTyp13 = art.MesswertTyp13   ,
                    MesswertTyp14 = art.MesswertTyp14   ,
                    MesswertTyp15 = art.MesswertTyp15   ,
                    MesswertTyp16 = art.MesswertTyp16   ,
                    MesswertTyp17 = art.MesswertTyp17   ,
                    MesswertTyp18 = art.MesswertTyp18   ,
                    MesswertTyp19 = art.MesswertTyp19   ,
                    MesswertTyp20 = art.MesswertTyp20   ,
                    MesswertTyp21 = art.MesswertTyp21   ,
                    MesswertTyp22 = art.MesswertTyp22   ,
                    MesswertTyp23 = art.MesswertTyp23   ,
                    MesswertTyp24 = art.MesswertTyp24   ,
                    MesswertTyp25 = art.MesswertTyp25   ,
                    MesswertTyp26 = art.MesswertTyp26   ,
                    MesswertTyp27 = art.MesswertTyp27   ,
                    MesswertTyp28 = art.MesswertTyp28   ,
                    MesswertTyp29 = art.MesswertTyp29   ,
                    MesswertTyp30 = art.MesswertTyp30   ,
                    MesswertTyp31 = art.MesswertTyp31   ,
                    MesswertTyp32 = art.MesswertTyp32   ,
                    MesswertTyp33 = art.MesswertTyp33   ,
                    MesswertTyp34 = art.MesswertTyp34   ,
                    MesswertTyp35 = art.MesswertTyp35   ,
                    MesswertTyp36 = art.MesswertTyp36   ,
                    MesswertTyp37 = art.MesswertTyp37   ,
                    MesswertTyp38 = art.MesswertTyp38   ,
                    MesswertTyp39 = art.MesswertTyp39   ,
                    MesswertTyp40 = art.MesswertTyp40   ,
                    MesswertTyp41 = art.MesswertTyp41   ,
                    MesswertTyp42 = art.MesswertTyp42   ,
                    MesswertTyp43 = art.MesswertTyp43   ,
                    MesswertTyp44 = art.MesswertTyp44   ,
                    MesswertTyp45 = art.MesswertTyp45   ,
                    MesswertTyp46 = art.MesswertTyp46   ,
                    MesswertTyp47 = art.MesswertTyp47   ,
                    MesswertTyp48 = art.MesswertTyp48   ,
                    MesswertTyp49 = art.MesswertTyp49   ,
                    MesswertTyp50 = art.MesswertTyp50   
                };
                ctx.WartungMessdatenArten.Add(artDb);
            }
            else
            {
                // Overwrites Art and all 50 fields of the existing row with the incoming values,
                // including null or empty ones.
                var artDb = await ctx.WartungMessdatenArten.Where(r => r.Id == art.Id).FirstAsync();
                artDb.Art = art.Art;
                artDb.MesswertTyp01 = art.MesswertTyp01 ;
                artDb.MesswertTyp02 = art.MesswertTyp02 ;
                artDb.MesswertTyp03 = art.MesswertTyp03 ;
                artDb.MesswertTyp04 = art.MesswertTyp04 ;
                artDb.MesswertTyp05 = art.MesswertTyp05 ;
                artDb.MesswertTyp06 = art.MesswertTyp06 ;
                artDb.MesswertTyp07 = art.MesswertTyp07 ;
                artDb.MesswertTyp08 = art.MesswertTyp08 ;
                artDb.MesswertTyp09 = art.MesswertTyp09 ;
                artDb.MesswertTyp10 = art.MesswertTyp10 ;
                artDb.MesswertTyp11 = art.MesswertTyp11 ;
                artDb.MesswertTyp12 = art.MesswertTyp12 ;
                artDb.MesswertTyp13 = art.MesswertTyp13 ;
                artDb.MesswertTyp14 = art.MesswertTyp14 ;
                artDb.MesswertTyp15 = art.MesswertTyp15 ;
                artDb.MesswertTyp16 = art.MesswertTyp16 ;
                artDb.MesswertTyp17 = art.MesswertTyp17 ;
                artDb.MesswertTyp18 = art.MesswertTyp18 ;
                artDb.MesswertTyp19 = art.MesswertTyp19 ;
                artDb.MesswertTyp20 = art.MesswertTyp20 ;
                artDb.MesswertTyp21 = art.MesswertTyp21 ;
                artDb.MesswertTyp22 = art.MesswertTyp22 ;
                artDb.MesswertTyp23 = art.MesswertTyp23 ;
                artDb.MesswertTyp24 = art.MesswertTyp24 ;
                artDb.MesswertTyp25 = art.MesswertTyp25 ;
                artDb.MesswertTyp26 = art.MesswertTyp26 ;
                artDb.MesswertTyp27 = art.MesswertTyp27 ;
                artDb.MesswertTyp28 = art.MesswertTyp28 ;
                artDb.MesswertTyp29 = art.MesswertTyp29 ;
                artDb.MesswertTyp30 = art.MesswertTyp30 ;
                artDb.MesswertTyp31 = art.MesswertTyp31 ;
                artDb.MesswertTyp32 = art.MesswertTyp32 ;
                artDb.MesswertTyp33 = art.MesswertTyp33 ;
                artDb.MesswertTyp34 = art.MesswertTyp34 ;
                artDb.MesswertTyp35 = art.MesswertTyp35 ;
                artDb.MesswertTyp36 = art.MesswertTyp36 ;
                artDb.MesswertTyp37 = art.MesswertTyp37 ;
                artDb.MesswertTyp38 = art.MesswertTyp38 ;
                artDb.MesswertTyp39 = art.MesswertTyp39 ;
                artDb.MesswertTyp40 = art.MesswertTyp40 ;
                artDb.MesswertTyp41 = art.MesswertTyp41 ;
                artDb.MesswertTyp42 = art.MesswertTyp42 ;
                artDb.MesswertTyp43 = art.MesswertTyp43 ;
                artDb.MesswertTyp44 = art.MesswertTyp44 ;
                artDb.MesswertTyp45 = art.MesswertTyp45 ;
                artDb.MesswertTyp46 = art.MesswertTyp46 ;
                artDb.MesswertTyp47 = art.MesswertTyp47 ;
                artDb.MesswertTyp48 = art.MesswertTyp48 ;
                artDb.MesswertTyp49 = art.MesswertTyp49 ;
                artDb.MesswertTyp50 = art.MesswertTyp50;
            }
        }

        await ctx.SaveChangesAsync();
        transaction.Commit();
    }

    /// <summary>
    /// Deletes a measurement data type if it exists. A missing id does nothing, and a
    /// DbUpdateException is wrapped with the id.
    /// </summary>
    public async Task DeleteMessdatenArtAsync(int id)
    {
        logger.LogTrace("{Method} ({id})", nameof(DeleteMessdatenArtAsync), id);

        var article = await ctx.WartungMessdatenArten.Where(r => r.Id == id).FirstOrDefaultAsync();

        try
        {
            if (article is not null)
            {
                ctx.WartungMessdatenArten.Remove(article);
                await ctx.SaveChangesAsync();
            }
        }
        catch (DbUpdateException ex)
        {
            throw new AlvedorInvalidOperationException(
                message: $"Art {id} kann nicht gelöscht werden.",
                innerException: ex);
        }
    }

    /// <summary>
    /// Generates anzahl inactive free-text fields numbered from startIndex, each labelled
    /// "Benutzerfeld" plus its index. For example, (30, 21) gives indexes 21 to 50, which
    /// LoadEinstellungenAsync appends to short device lists.
    /// </summary>
    private static List<DtoBenutzerfeldEinstellung> GetBenutzerfeldEinstellungen(int anzahl, int startIndex = 1)
    {
        var benutzerfeldEinstellungen = new List<DtoBenutzerfeldEinstellung>(anzahl);

        for (var i = startIndex; i < startIndex + anzahl; i++)
        {
            var newEinstellung = new DtoBenutzerfeldEinstellung
            {
                Aktiv = false,
                Index = i,
                AuswahlTexte = new List<string>(),
                Bezeichnung = $"Benutzerfeld {i}",
                Typ = BenutzerfeldTyp.Freitext
            };
            benutzerfeldEinstellungen.Add(newEinstellung);
        }

        return benutzerfeldEinstellungen;
    }

    /// <summary>
    /// Builds the default settings from one loop over indexes 1 to 50. Every index goes into the
    /// device list, indexes 1 to 20 into the general list, and indexes 1 to 10 into the contract
    /// list, since that capacity and limit use the constant 10.
    /// </summary>
    private static DtoEinstellungen CreateNewEinstellungen()
    {
        var benutzerfeldEinstellungenGeraete = new List<DtoBenutzerfeldEinstellung>(50);
        var benuzterfeldEinstellungen = new List<DtoBenutzerfeldEinstellung>(20);
        var benutzerfeldEinstellungenVertraege = new List<DtoBenutzerfeldEinstellung>(InitialGrenzeGelbBis);

        for (var i = 1; i <= 50; i++)
        {
            var newEinstellung = new DtoBenutzerfeldEinstellung
            {
                Aktiv = false,
                Index = i,
                AuswahlTexte = new List<string>(),
                Bezeichnung = $"Benutzerfeld {i}",
                Typ = BenutzerfeldTyp.Freitext
            };
            // The same object instance is added to up to three lists, so changing field 5 in one
            // list changes it in the others until the settings are serialized.
            benutzerfeldEinstellungenGeraete.Add(newEinstellung);

            if (i <= 20)
            {
                benuzterfeldEinstellungen.Add(newEinstellung);
            }
            
            if (i <= InitialGrenzeGelbBis)
            {
                benutzerfeldEinstellungenVertraege.Add(newEinstellung);
            }
        }

        // The general list and the appointment list are the same list instance, not two copies.
        // Info limits and start priorities are not set here; LoadEinstellungenAsync fills them in
        // afterwards.
        var result = new DtoEinstellungen
        {
            BenutzerfeldEinstellungen = benuzterfeldEinstellungen,
            BenutzerfeldEinstellungenGeraete = benutzerfeldEinstellungenGeraete,
            BenutzerfeldEinstellungenTermine = benuzterfeldEinstellungen,
            BenutzerfeldEinstellungenVertraege = benutzerfeldEinstellungenVertraege,
        };

        return result;
    }

    /// <summary>
    /// Creates one entry per value of InfoGrenzeTyp with the limits 4, 10 and 11. ToList builds the
    /// list right away, so later enumeration does not generate new objects.
    /// </summary>
    private static IEnumerable<DtoInfoGrenzeEinstellung> CreateNewEinstellungenInfoGrenzen()
    {
        return Enum.GetValues<InfoGrenzeTyp>().Select(art => new DtoInfoGrenzeEinstellung
        {
            Typ = art,
            GruenBis = InitialGrenzeGruenBis,
            GelbBis = InitialGrenzeGelbBis,
            RotAb = InitialGrenzeRotAb
        }).ToList();
    }
}
