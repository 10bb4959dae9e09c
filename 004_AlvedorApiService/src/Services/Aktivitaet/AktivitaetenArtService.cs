/*
 * Checks and loads activity types (WflowArten rows). The EnsureArtAsync overloads take a DTO, a
 * wrapped value or a nullable id and lead to the int overload, which checks that the type exists
 * and is not a scheduled type. Each load method first fetches all type rights from the rights
 * service. It then builds a fresh AutoMapper configuration containing those rights and projects
 * the rows with ProjectTo, so the mapping becomes part of the database query.
 * GetBezeichnungByArtId returns the Art text of a single row.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet;

internal class AktivitaetenArtService : IAktivitaetenArtService
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<AktivitaetenArtService> _logger;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    /// <summary>
    /// Supplies the rights levels that every load method passes into its mapping configuration.
    /// </summary>
    private readonly IAktivitaetenRechtService _aktivitaetenRechtService;

    public AktivitaetenArtService(
        IAlvedorContext ctx,
        ILogger<AktivitaetenArtService> logger,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAktivitaetenRechtService aktivitaetenRechtService)
    {
        _ctx = ctx;
        _logger = logger;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _aktivitaetenRechtService = aktivitaetenRechtService;
    }

    /// <summary>
    /// A null DTO throws before any query. Otherwise the DTO's ArtId goes to whichever overload
    /// matches its type.
    /// </summary>
    public Task EnsureArtAsync(DtoArtBase art)
    {
        _logger.LogTrace("{Method} ({art})", nameof(EnsureArtAsync), art);

        if (art == null)
        {
            throw new AlvedorArgumentException(
                "Aktivitäten können nicht ohne Art angelegt werden.",
                nameof(art));
        }

        return
            EnsureArtAsync(art.ArtId);
    }

    /// <summary>
    /// Unlike the int? overload, a null wrapper is not an error. It returns without a query and
    /// without any check.
    /// </summary>
    public async Task EnsureArtAsync(DtoValue<int> artId, bool ignoreTerminAktivitaet = false)
    {
        _logger.LogTrace("{Method} ({artId})", nameof(EnsureArtAsync), artId);

        if (artId == null)
        {
            return;
        }

        await EnsureArtAsync(artId.Value, ignoreTerminAktivitaet);
    }

    /// <summary>
    /// A missing id throws. A present id goes to the int overload with ignoreTerminAktivitaet left
    /// at false, so scheduled types are always rejected on this path.
    /// </summary>
    public Task EnsureArtAsync(int? artId)
    {
        _logger.LogTrace("{Method} ({art})", nameof(EnsureArtAsync), artId);

        if (!artId.HasValue)
        {
            throw new AlvedorArgumentException(
                "Aktivitäten können nicht ohne Art angelegt werden.",
                nameof(artId));
        }

        return
            EnsureArtAsync(artId.Value);
    }

    public async Task EnsureArtAsync(int artId, bool ignoreTerminAktivitaet = false)
    {
        _logger.LogTrace("{Method} ({art}, {ignoreTerminAktivitaet})", nameof(EnsureArtAsync), artId, ignoreTerminAktivitaet);

        // Only a single boolean is selected, so no full entity is loaded. A null result means no
        // row has this id.
        var dbArt = await
            _ctx
                .WflowArten
                .Where(a => a.ArtId == artId)
                .Select(a => new { MitTermin = a.TerminAktivitaet == ArtTerminAktivitaet.Trigger || a.TerminAktivitaet == ArtTerminAktivitaet.Ausloeser })
                .FirstOrDefaultAsync();

        if (dbArt == null)
        {
            throw new AlvedorDataException($"Die Aktivitaetenart {artId} konnte nicht gefunden werden.");
        }

        // Example: a type whose TerminAktivitaet is Trigger throws when ignoreTerminAktivitaet is
        // false and passes when it is true. A missing row throws regardless of the flag.
        if (dbArt.MitTermin && !ignoreTerminAktivitaet)
        {
            throw new AlvedorInvalidOperationException(
                "Aktivitäten können nicht als Terminaktivitäten angelegt oder darauf geändert werden.");
        }
    }

    public async Task<DtoArtBase> LoadArtAsync(int artId)
    {
        _logger.LogTrace("{Method} ({artId})", nameof(LoadArtAsync), artId);

        // The rights must be loaded before the configuration is built, because
        // MapAktivitaetArtRecht receives them as a value. The configuration is therefore rebuilt
        // on every call.
        var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

        IConfigurationProvider config = _mapperConfigurationFactory.Create(cfg => cfg
            .CreateMap<WflowArten, DtoArtBase>()
            .MapTerminAktivitaet()
            .MapAktivitaetArtRecht(rechtLevels));

        // FirstOrDefaultAsync gives null for an unknown id instead of throwing.
        var dbKomponenten =
            await
                _ctx
                    .WflowArten
                    .Where(a => a.ArtId == artId)
                    .ProjectTo<DtoArtBase>(config)
                    .FirstOrDefaultAsync();

        return
            dbKomponenten;
    }

    public async Task<IEnumerable<IOptionItem<int, DtoArtBase>>> LoadArtenAsync(bool ohneTerminArten)
    {
        _logger.LogTrace("{Method} ({ohneTerminArten})", nameof(LoadArtenAsync), ohneTerminArten);

        var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

        IConfigurationProvider config = _mapperConfigurationFactory.Create(cfg => cfg
            .CreateMap<WflowArten, DtoArtBase>()
            .MapTerminAktivitaet()
            .MapAktivitaetArtRecht(rechtLevels));

        // Rows with a null or empty Art are left out and the rest are sorted by Art. The Select
        // runs on the projected DTO. Its fourth argument is true only when ohneTerminArten is set
        // and that DTO's IsTermin is true. For example, with ohneTerminArten false, every item
        // gets false.
        var dbKomponenten =
            await
                _ctx
                    .WflowArten
                    .Where(a => !string.IsNullOrEmpty(a.Art))
                    .OrderBy(a => a.Art)
                    .ProjectTo<DtoArtBase>(config)
                    .Select(a => new DtoOptionItem<int, DtoArtBase>(a.ArtId, a, a.Art, ohneTerminArten && a.IsTermin))
                    .ToListAsync();

        return
            dbKomponenten;
    }

    public async Task<IEnumerable<DtoArtBase>> LoadBaseArtenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadBaseArtenAsync));

        var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

        IConfigurationProvider config = _mapperConfigurationFactory.Create(cfg => cfg
            .CreateMap<WflowArten, DtoArtBase>()
            .MapTerminAktivitaet()
            .MapAktivitaetArtRecht(rechtLevels));

        // Uses the same filter and ordering as the option list, but returns the DTOs without
        // wrapping them.
        var dbKomponenten =
            await
                _ctx
                    .WflowArten
                    .Where(a => !string.IsNullOrEmpty(a.Art))
                    .OrderBy(a => a.Art)
                    .ProjectTo<DtoArtBase>(config)
                    .ToListAsync();

        return
            dbKomponenten;
    }

    public async Task<IEnumerable<DtoArt>> LoadArtenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadArtenAsync));

        var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

        IConfigurationProvider config = _mapperConfigurationFactory.Create(cfg => cfg
            .CreateMap<WflowArten, DtoArt>()
            .MapTerminAktivitaet()
            .MapAktivitaetArtRecht(rechtLevels));

        // Unlike the other list loads, this one has no Art filter and no ordering, so it includes
        // rows with an empty Art, in whatever order the database returns them.
        var artenFuerOverview =
            await
                _ctx
                    .WflowArten
                    .ProjectTo<DtoArt>(config)
                    .ToListAsync();

        return
            artenFuerOverview;
    }

    public Task<string> GetBezeichnungByArtId(int? artId)
    {
        _logger.LogTrace("{Method} ({artId})", nameof(GetBezeichnungByArtId), artId);

        // A null id gives an empty string without querying.
        if (!artId.HasValue)
        {
            return
                Task.FromResult(string.Empty);
        }

        // FirstAsync throws when no row has this id, whereas LoadArtAsync returns null in that
        // case.
        return
            _ctx.WflowArten
                .Where(a => a.ArtId == artId)
                .Select(a => a.Art)
                .FirstAsync();
    }
}
