/*
 * Serves appointment data for the ODV interface as DtoOdvTermin objects read from the
 * MontStrgTermine set of the database context. Both load methods settle access rights first, then
 * build an AutoMapper configuration through CreateMapper and let ProjectTo turn the mapping into
 * the query's select. Setup data, the list of appointment types, comes from the general
 * appointment service.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Odv;

internal class OdvTerminService : IOdvTerminService
{
    private readonly ILogger<OdvTerminService> _logger;
    /// <summary>
    /// Supplies the current user's personnel number, which LoadTermineAsync compares against to
    /// decide whether the right check applies.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;
    private readonly ITerminService _terminService;

    public OdvTerminService(ILogger<OdvTerminService> logger,
        IBenutzerContext benutzerContext,
        IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAlvedorContext ctx,
        ITerminService terminService)
    {
        _logger = logger;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _ctx = ctx;
        _terminService = terminService;
    }

    public async Task<DtoOdvTerminSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method}()", nameof(GetSetupAsync));
        return new()
        {
            TerminArten = await _terminService.LoadTerminTypAsync()
        };
    }

    public async Task<DtoOdvTermin> LoadTerminAsync(int terminId)
    {
        _logger.LogTrace("{Method} ({terminId})", nameof(LoadTerminAsync), terminId);

        // The read right on appointment management is checked before the query is built.
        await _rechtService.EnsureZugriffAsync(Recht.Terminverwaltung, RechtLevel.Lesen);

        var config = CreateMapper();

        var ergebnis = await _ctx.MontStrgTermine
            .Include(t => t.MontStrgPers)
            .Where(t => t.TerminId == terminId)
            .OrderByTermine()
            .ProjectTo<DtoOdvTermin>(config)
            .FirstOrDefaultAsync();

        // No matching row yields null, which becomes a data exception instead of a null result for
        // the caller.
        if (ergebnis == null)
            throw new AlvedorDataException($"Der Termin mit Termin-ID \"{terminId}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");

        return ergebnis;
    }

    public async Task<IEnumerable<DtoOdvTermin>> LoadTermineAsync(string? projektNr = null, string? personalNr = null, DateTime? referenz = null)
    {
        _logger.LogTrace("{Method} ({projektNr}, {personalNr}, {referenz})", nameof(LoadTermineAsync), projektNr, personalNr, referenz);

        // The right check runs only when the requested personnel number differs from the current
        // user's, so users can list their own appointments without it.
        if (personalNr != _benutzerContext.Personalnummer.ToString())
            await _rechtService.EnsureZugriffAsync(Recht.Terminverwaltung, RechtLevel.Lesen);

        var config = CreateMapper();

        // A null parameter switches off its filter, so a call with no arguments returns all
        // appointments. A project filter also requires Typ 0, and a person filter matches only
        // internal participants.
        var ergebnis = await _ctx.MontStrgTermine
            .Include(t => t.MontStrgPers)
            .Where(t => projektNr == null || t.Typ == 0 && t.TypNr == projektNr)
            .Where(t => personalNr == null || t.MontStrgPers.Any(a => a.PersNr == personalNr && a.PersArt == Persart.Intern))
            .Where(t => referenz == null
                        || (t.EditDate == null ? t.CreateDate >= referenz : t.EditDate >= referenz))
            .OrderByTermine()
            .ProjectTo<DtoOdvTermin>(config)
            .ToListAsync();

        return ergebnis;
    }

    private IConfigurationProvider CreateMapper()
    {
        // A new configuration is built on every call from the shared MapTermin setup, with the
        // ODV-specific overrides below.
        return _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapTermin<DtoOdvTermin>()
                .ForMember(o => o.Hauptmonteur, opt => opt.MapFrom(t => t.Montageauftrag.FirstOrDefault().Hauptmonteur))
                .ForMember(o => o.MontJournId, opt => opt.MapFrom(t => t.Montageauftrag.FirstOrDefault().MontJournId))
                .ForMember(o => o.Adresse, opt => opt.Ignore()) // Übersteuern der Einstellung im MapperExtension
                .ForMember(o => o.Adresskuerzel, opt => opt.MapFrom(t => t.AdresseKuerzel))
                .ForMember(o => o.AktivitaetenId, opt => opt.Ignore()) // "Entfernt", aber in der ODV-Schnittstelle muss es noch da sein.
                ;

            // The participant mapping is added to the same configuration.
            cfg.MapTerminTeilnehmer();
        });
    }
}
