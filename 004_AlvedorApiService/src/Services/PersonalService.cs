/*
 * Reads personnel and fitter-group data from the injected context and returns it as option items,
 * DTOs or a lookup dictionary, without writing anything. Each method logs a trace entry with its
 * own name, builds an Entity Framework Core query and materializes it asynchronously, so filtering
 * and projection run in the database. The two group methods create a fresh AutoMapper
 * configuration on every call through the factory and hand it to ProjectTo, which turns the
 * mapping into the SQL select list instead of loading whole entities.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services;

class PersonalService : IPersonalService
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<PersonalService> _logger;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    /// <summary>
    /// Sentinel group id: a group is kept only if at least one of its membership rows has a
    /// different MonteurGruppeId, so groups with no membership rows are dropped as well.
    /// </summary>
    private const int KeineMonteurgruppeId = -1;

    public PersonalService(
        IAlvedorContext ctx,
        ILogger<PersonalService> logger,
        IMapperConfigurationFactory mapperConfigurationFactory)
    {
        _ctx = ctx;
        _logger = logger;
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    public async Task<IEnumerable<IOptionItem<int>>> LoadAktivesPersonalAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAktivesPersonalAsync));

        // TagWith writes the method name into the generated SQL as a comment so the statement can
        // be found in database traces; Distinct removes repeated number/name pairs after
        // projection.
        IEnumerable<IOptionItem<int>> queryResult = await _ctx.Personal
                                                              .TagWith(nameof(LoadAktivesPersonalAsync))
                                                              .WhereAktivesPersonal()
                                                              .OrderBy(p => p.PersonalNr)
                                                              .Select(p => new DtoOptionItem<int>(p.PersonalNr, p.Name))
                                                              .Distinct()
                                                              .ToListAsync();

        return queryResult;
    }

    public async Task<IEnumerable<DtoMonteurgruppe>> LoadMonteurgruppenAsync()
    {
        _logger.LogTrace("{Method} ", nameof(LoadMonteurgruppenAsync));

        // ProjectTo can only translate members that have a map, hence the separate map for
        // MonteurGruppePersonal rows next to the group map.
        IConfigurationProvider configurationProvider = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<MonteurGruppe, DtoMonteurgruppe>();
            cfg.CreateMap<MonteurGruppePersonal, DtoMonteurGruppePersonal>();
        });

        // Groups with an empty Bezeichnung are excluded before the membership check.
        return await _ctx.MonteurGruppe
                         .Where(p => p.Bezeichnung != "")
                         .Where(p => p.MonteurGruppePersonal.Any(a => a.MonteurGruppeId != KeineMonteurgruppeId))
                         .ProjectTo<DtoMonteurgruppe>(configurationProvider)
                         .ToListAsync();
    }

    public async Task<IEnumerable<DtoMitarbeiterGruppe<int>>> LoadMonteurgruppenMitPersonalNrAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadMonteurgruppenMitPersonalNrAsync));

        IConfigurationProvider configurationProvider = _mapperConfigurationFactory.Create(cfg =>
        {
            // Teilnehmer receives only the PersonalNr of each membership row, so every group
            // arrives as a list of integer ids; the other members are mapped by name convention.
            cfg.CreateMap<MonteurGruppe, DtoMitarbeiterGruppe<int>>()
               .ForMember(d => d.Teilnehmer, opt => opt.MapFrom(e => e.MonteurGruppePersonal
                                                                      .Select(p => p.PersonalNr)));
        });

        return await _ctx.MonteurGruppe
                         .TagWith(nameof(LoadMonteurgruppenMitPersonalNrAsync))
                         .Where(p => p.Bezeichnung != "")
                         .Where(p => p.MonteurGruppePersonal.Any(a => a.MonteurGruppeId != KeineMonteurgruppeId))
                         .ProjectTo<DtoMitarbeiterGruppe<int>>(configurationProvider)
                         .ToListAsync();
    }

    public async Task<IEnumerable<DtoTerminKorrespondierenderTeilnehmer>> LoadKorrespondierendeTeilnehmerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadKorrespondierendeTeilnehmerAsync));

        // Pairs each personnel number with its user short code, and only for active staff whose
        // BenutzerId is non-empty.
        return await _ctx.Personal
                         .Where(p => !string.IsNullOrEmpty(p.BenutzerId))
                         .WhereAktivesPersonal()
                         .Select(p => new DtoTerminKorrespondierenderTeilnehmer
                         {
                             Personalnummer = p.PersonalNr,
                             Benutzerkuerzel = p.BenutzerId
                         })
                         .ToListAsync();
    }

    public async Task<IDictionary<int, string>> LoadZugewieseneArtikelNummernAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadZugewieseneArtikelNummernAsync));

        // Maps PersonalNr to PersArtikelNr for personnel that have an article number;
        // ToDictionaryAsync throws if the same PersonalNr occurs twice.
        return await _ctx.Personal
                         .Where(p => !string.IsNullOrEmpty(p.PersArtikelNr))
                         .Select(p => new
                          {
                              p.PersonalNr,
                              p.PersArtikelNr
                          })
                         .OrderBy(p => p.PersonalNr)
                         .ToDictionaryAsync(p => p.PersonalNr, p => p.PersArtikelNr);
    }
}
