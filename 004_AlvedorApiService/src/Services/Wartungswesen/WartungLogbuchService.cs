/*
 * Logbook entries of a maintenance installation: read, create or update, and delete. Each
 * operation is guarded by the WARTUNGSHISTORIE right at read, write or delete level. Writes also
 * call the lock service for the installation and its type before changing data. For a delete, the
 * installation comes from the stored entry, so the lock check runs after loading. Every change is
 * saved immediately.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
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

/// <summary>
/// Logbuch einer Wartungsanlage: Einträge laden, anlegen bzw. ändern und löschen (die Anlage muss dafür gesperrt sein).
/// </summary>
internal class WartungLogbuchService(
    ILogger<WartungLogbuchService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IWartungLockService wartungLockService,
    IBenutzerContext benutzerContext,
    IRechtService rechtService) : IWartungLogbuchService
{
    public async Task<IEnumerable<DtoLogbuch>> LoadLogbuchAsync(string anlagenNr)
    {
        logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadLogbuchAsync), anlagenNr);
        await rechtService.EnsureZugriffAsync(Recht.WARTUNGSHISTORIE, RechtLevel.Lesen);

        // IntervallId is ignored, so it keeps its default value in the projected DTO.
        var config = mapperConfigurationFactory.Create(cfg => cfg.CreateMap<WartungLogbuch, DtoLogbuch>()
            .ForMember(d => d.IntervallId, opt => opt.Ignore()));

        // The newest Datum comes first, and among entries with the same date the higher Id comes
        // first.
        return await ctx.WartungLogbuch
            .Where(l => l.AnlagenNummer == anlagenNr)
            .OrderByDescending(l => l.Datum)
            .ThenByDescending(l => l.Id)
            .ProjectTo<DtoLogbuch>(config)
            .ToListAsync();
    }

    public async Task<int> SaveLogbuchAsync(string anlagenNr, DtoLogbuch logbuch)
    {
        logger.LogTrace("{Method} ({anlagenNr}, {logbuch})", nameof(SaveLogbuchAsync), anlagenNr, logbuch);
        await rechtService.EnsureZugriffAsync(Recht.WARTUNGSHISTORIE, RechtLevel.Schreiben);
        // The lock is checked for the installation and type given in the DTO, before any entry is
        // loaded or created.
        await wartungLockService.EnsureLockingAsync(anlagenNr, logbuch.Anlagenart);

        // Id 0 means a new entry, tracked with creation time and user. Otherwise the entry must
        // exist under the same anlagenNr, so an Id belonging to another installation ends in
        // AlvedorDataException.
        var entity = logbuch.Id == 0
            ? ctx.WartungLogbuch.Add(new WartungLogbuch { ErfasstDatum = DateTime.Now, ErfasstUser = benutzerContext.Anmeldekuerzel }).Entity
            : await ctx.WartungLogbuch.FirstOrDefaultAsync(l => l.Id == logbuch.Id && l.AnlagenNummer == anlagenNr)
              ?? throw new AlvedorDataException($"Der Logbucheintrag {logbuch.Id} der Anlage {anlagenNr} wurde nicht gefunden.");

        // Only existing entries get the change stamp; new ones carry only the creation stamp.
        if (logbuch.Id != 0)
        {
            entity.GeaendertDatum = DateTime.Now;
            entity.GeaendertUser = benutzerContext.Anmeldekuerzel;
        }

        // These fields are copied in both cases. For an existing entry, Anlagenart can change to
        // the DTO's value.
        entity.AnlagenNummer = anlagenNr;
        entity.Anlagenart = logbuch.Anlagenart;
        entity.Datum = logbuch.Datum;
        entity.LogbuchArtId = logbuch.LogbuchArtId;
        entity.Benutzer = logbuch.Benutzer;
        entity.Beschreibung = logbuch.Beschreibung;
        entity.Herkunft = logbuch.Herkunft;
        entity.HerkunftId = logbuch.HerkunftId;

        await ctx.SaveChangesAsync();
        // The Id is read after saving, so for a new entry it is the value present once the save
        // has run.
        return entity.Id;
    }

    public async Task DeleteLogbuchAsync(int id)
    {
        logger.LogTrace("{Method} ({id})", nameof(DeleteLogbuchAsync), id);
        await rechtService.EnsureZugriffAsync(Recht.WARTUNGSHISTORIE, RechtLevel.Loeschen);

        // The entry is looked up by Id alone, and a missing entry raises AlvedorDataException.
        var entity = await ctx.WartungLogbuch.FirstOrDefaultAsync(l => l.Id == id)
                     ?? throw new AlvedorDataException($"Der Logbucheintrag {id} wurde nicht gefunden.");
        // The lock check uses the stored installation number and type, not caller input.
        await wartungLockService.EnsureLockingAsync(entity.AnlagenNummer, entity.Anlagenart);

        ctx.WartungLogbuch.Remove(entity);
        await ctx.SaveChangesAsync();
    }
}
