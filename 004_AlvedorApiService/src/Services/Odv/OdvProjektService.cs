/*
 * Serves read-only project data for the Odv area: single project lookups, filtered project lists,
 * the positions of one project, and setup lookups for the project main status. Each load method
 * first calls the rights check for read access to project administration. It then starts from a
 * project query narrowed by the access restrictions the rights service supplies, and projects the
 * entities to DTOs through an AutoMapper configuration built for that call. Positions are read
 * only after the project number has been confirmed through that restricted query.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Alvedor.Api.Service.Services.Odv;

internal class OdvProjektService : IOdvProjektService
{
    private readonly ILogger<OdvProjektService> _logger;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;
    private readonly IProjektService _projektService;

    public OdvProjektService(
        ILogger<OdvProjektService> logger,
        IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAlvedorContext ctx,
        IProjektService projektService)
    {
        _logger = logger;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _ctx = ctx;
        _projektService = projektService;
    }

    /// <summary>
    /// Returns only the main status lookup, taken from the project service; unlike the load
    /// methods, it makes no rights call.
    /// </summary>
    public DtoOdvProjektSetup GetSetup()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetup));

        return new DtoOdvProjektSetup
        {
            Lookups =
            {
                ProjektHauptstatus = _projektService.GetHauptstatusLookup().AsSetupLookup(),
            },
        };
    }

    public async Task<DtoProjekt> LoadAsync(string projektNr)
    {
        _logger.LogTrace("{Method} ({projektNr})", nameof(LoadAsync), projektNr);

        // The rights call runs before the restricted query is built, so the permission check
        // always precedes any data access.
        await _rechtService.EnsureZugriffAsync(Recht.Projektverwaltung, RechtLevel.Lesen);

        var query = await BuildProjektQueryAsync();
        var mapper = CreateMapper();

        // The exact match on ProjNr is applied on top of the access restrictions, so
        // FirstOrDefaultAsync yields null both for an unknown number and for a project the caller
        // may not see.
        var result = await query
            .Where(projekt => projekt.ProjNr == projektNr)
            .ProjectTo<DtoProjekt>(mapper)
            .FirstOrDefaultAsync();

        if (result == null)
        {
            // One message covers both cases, because the restricted query cannot tell them apart.
            throw new AlvedorDataException(
                $"Das Projekt mit ProjektNr \"{projektNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
        }

        return result;
    }

    /// <summary>
    /// Filters combine with AND. A null or empty projektNr matches every project; otherwise it is a
    /// prefix of the number or of the name, so "12" matches ProjNr "1234" or a name "12er Halle". A
    /// null or empty status array means no status filter; with a filter, projects without an
    /// AuftragStatus are dropped. Beginn is an inclusive lower bound. Referenz compares EditDate
    /// when set, else CreateDate.
    /// </summary>
    public async Task<IEnumerable<DtoProjekt>> LoadAsync(string projektNr, ProjektHauptstatus[] projektStatus, DateTime? beginn, DateTime? referenz)
    {
        _logger.LogTrace("{Method} ({projektNr}, {projektStatus}, {beginn}, {referenz})",
            nameof(LoadAsync), projektNr, projektStatus, beginn, referenz);

        await _rechtService.EnsureZugriffAsync(Recht.Projektverwaltung, RechtLevel.Lesen);

        var query = await BuildProjektQueryAsync();
        var mapper = CreateMapper();

        // A null array stays null here, so the first branch of the status condition skips the
        // filter.
        var auftragStatus = projektStatus?.ToList();
        var result = await query
            .Where(projekt => string.IsNullOrEmpty(projektNr) || projekt.ProjNr.StartsWith(projektNr) || projekt.ProjBezeichnung.StartsWith(projektNr))
            .Where(projekt =>
                (auftragStatus == null || auftragStatus.Count == 0) ||
                (projekt.AuftragStatus != null && auftragStatus.Contains(projekt.AuftragStatus.Value)))
            .Where(projekt => beginn == null || projekt.Beginn >= beginn)
            .Where(projekt => referenz == null || (projekt.EditDate == null ? projekt.CreateDate >= referenz : projekt.EditDate >= referenz))
            .ProjectTo<DtoProjekt>(mapper)
            .ToListAsync();

        return result;
    }

    public async Task<IEnumerable<DtoProjektPosition>> LoadPositionenAsync(string projektNr)
    {
        _logger.LogTrace("{Method} ({projektNr})", nameof(LoadPositionenAsync), projektNr);

        await _rechtService.EnsureZugriffAsync(Recht.Projektverwaltung, RechtLevel.Lesen);

        // This mapping is built on every call; the casts turn PosAZt and PosMenge into nullable
        // decimals for the DTO.
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
        {
            _ = cfg.CreateMap<Position, DtoProjektPosition>()
                .ForMember(p => p.Id, opt => opt.MapFrom(e => e.Id))
                .ForMember(p => p.PosAzt, opt => opt.MapFrom(e => (decimal?)e.PosAZt))
                .ForMember(p => p.PosMenge, opt => opt.MapFrom(e => (decimal?)e.PosMenge))
                .ForMember(p => p.PosSaKz, opt => opt.MapFrom(e => e.PosSaKZ));
        });

        // The restricted query serves only to confirm that the project exists and is visible; the
        // positions themselves are read straight from the context.
        var query = await BuildProjektQueryAsync();
        var projekt = await query
            .Where(projekt => projekt.ProjNr == projektNr)
            .Select(projekt => projekt.ProjNr)
            .FirstOrDefaultAsync();

        if (string.IsNullOrEmpty(projekt))
        {
            throw new AlvedorDataException($"Das Projekt mit ProjektNr \"{projektNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
        }

        // Positions are ordered by title, then number, then sub-number.
        var positionen = await _ctx.Position.Where(pos => pos.PosProj == projekt)
            .OrderBy(pos => pos.PosTitel)
            .ThenBy(pos => pos.PosNr)
            .ThenBy(pos => pos.PosUNr)
            .ProjectTo<DtoProjektPosition>(mapperConfiguration)
            .ToListAsync();

        return positionen;
    }

    /// <summary>
    /// Builds the base project query shared by all load methods. The project restriction is one
    /// predicate. The address restrictions are a sequence, each added as its own Where, so a
    /// project must satisfy every one of them. A null from either rights call leaves the query
    /// unrestricted on that side.
    /// </summary>
    private async Task<IQueryable<Projekt>> BuildProjektQueryAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(BuildProjektQueryAsync));

        IQueryable<Projekt> query = _ctx.Projekt.AsQueryable();

        var einschraenkungProjektZugriff = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
        if (einschraenkungProjektZugriff != null)
        {
            query = query.Where(einschraenkungProjektZugriff);
        }

        var adressenBeschraenkungen = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
        if (adressenBeschraenkungen != null)
        {
            query = adressenBeschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return query;
    }

    private IConfigurationProvider CreateMapper()
    {
        _logger.LogTrace("{Method} ()", nameof(CreateMapper));

        // AdrNrGes is ignored and keeps its default. A null AuftragStatus maps to 0, and a null
        // AuftragsSumme maps to 0.
        return _mapperConfigurationFactory.Create(cfg =>
        {
            _ = cfg.CreateMap<Projekt, DtoProjekt>()
                .ForMember(d => d.ProjektNr, opt => opt.MapFrom(p => p.ProjNr))
                .ForMember(d => d.Bezeichnung, opt => opt.MapFrom(p => p.ProjBezeichnung))
                .ForMember(d => d.ProjektAdr, opt => opt.MapFrom(p => p.ProjAdr))
                .ForMember(d => d.AdrName, opt => opt.MapFrom(p => p.ProjektAdresse.Name))
                .ForMember(d => d.AdrNrGes, opt => opt.Ignore())
                .ForMember(d => d.Beginn, opt => opt.MapFrom(p => p.Beginn))
                .ForMember(d => d.Fertigstellung, opt => opt.MapFrom(p => p.FertigStellung))
                .ForMember(d => d.AuftragStatus, opt => opt.MapFrom(p => p.AuftragStatus == null ? 0 : (int)p.AuftragStatus))
                .ForMember(d => d.AuftragSumme, opt => opt.MapFrom(p => p.AuftragsSumme != null ? p.AuftragsSumme.Value : 0));
        });
    }
}
