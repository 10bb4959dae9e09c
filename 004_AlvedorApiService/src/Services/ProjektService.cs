/*
 * Reads, edits and searches projects while enforcing two layers of access. A function right on
 * projects is checked through the rights service. A per-user restriction is built in
 * CreateZugriffQueryAsync, from an optional project filter plus any number of address filters
 * combined with AND. Single-project loads, saves and the search all start from that restricted
 * query, so a project outside the user's restrictions behaves as if it did not exist. The
 * remaining methods supply option lists and fixed status labels.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Projekt;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Projekte;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Projekte: Suche, Anzeige und Zugriffsprüfung unter den Projekt- und Adressbeschränkungen des Benutzers.
/// </summary>
internal class ProjektService : IProjektService
{
    private readonly ILogger<ProjektService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;

    public ProjektService(ILogger<ProjektService> logger, IAlvedorContext ctx, IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _ctx = ctx;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
    }

    public async Task<DtoProjekt> LoadProjektAsync(string projNr)
    {
        _logger.LogTrace("{Method} ({projNr})", nameof(LoadProjektAsync), projNr);

        // The access check also proves that the project exists within the restricted query, so the
        // plain FirstAsync below normally finds a row.
        await EnsureProjektZugriffAsync(projNr);
        return await _ctx.Projekt.Where(p => p.ProjNr == projNr)
            .Select(p => new DtoProjekt { ProjNr = p.ProjNr, ProjBezeichnung = p.ProjBezeichnung })
            .FirstAsync();
    }

    public async Task<DtoProjektInfo> LoadProjektInfosAsync(string projektnummer)
    {
        _logger.LogTrace("{Method} ({projektnummer})", nameof(LoadProjektInfosAsync), projektnummer);

        // Only the function right is checked here. The project restriction is applied through
        // CreateZugriffQueryAsync in the query below, so a forbidden project raises
        // AlvedorDataException rather than the unauthorized exception.
        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Aufruf, RechtLevel.Lesen);

        // The mapper is built on every call from the shared abteilung, kategorie and address maps
        // plus the project map defined here.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAbteilung();
            cfg.MapKategorie();
            cfg.MapAdresse<DtoAdresse>();
            // Nulls are given defaults in the mapping. A missing creation date becomes
            // DateTime.MinValue and a missing status becomes NochNichtVergeben. Direktlieferung is
            // true for any non-null value other than 0, so a stored 2 also maps to true.
            cfg.CreateMap<Projekt, DtoProjektInfo>()
                .ForMember(d => d.Projektnummer, opt => opt.MapFrom(p => p.ProjNr))
                .ForMember(d => d.Bezeichnung, opt => opt.MapFrom(p => p.ProjBezeichnung))
                .ForMember(d => d.AnlageDatum, opt => opt.MapFrom(p => p.ProjAnlage ?? DateTime.MinValue))
                .ForMember(d => d.Fertigstellung, opt => opt.MapFrom(p => p.FertigStellung))
                .ForMember(d => d.Status, opt => opt.MapFrom(p => p.AuftragStatus ?? ProjektHauptstatus.NochNichtVergeben))
                .ForMember(d => d.ExterneAuftragsnummer, opt => opt.MapFrom(p => p.ExterneAuftragsnr))
                .ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(p => p.SachBearb))
                .ForMember(d => d.Direktlieferung, opt => opt.MapFrom(p => p.Direktlieferung != null && p.Direktlieferung != 0))
                .ForMember(d => d.Zusatzfeld1, opt => opt.MapFrom(p => p.Info1))
                .ForMember(d => d.Zusatzfeld2, opt => opt.MapFrom(p => p.Info2))
                .ForMember(d => d.Zusatzfeld3, opt => opt.MapFrom(p => p.Info3))
                .ForMember(d => d.RechnungAdresse, opt => opt.MapFrom(p => p.RechnungsAdresse))
                .ForMember(d => d.BauherrAdresse, opt => opt.MapFrom(p => p.BauherrenAdresse))
                .ForMember(d => d.ArchitektAdresse, opt => opt.MapFrom(p => p.ArchitektenAdresse))
                // Gemeinkosten: das Textfeld des Projekts hat kein bekanntes Format
                .ForMember(d => d.GemeinkostenMaterial, opt => opt.Ignore())
                .ForMember(d => d.GemeinkostenFremdleistung, opt => opt.Ignore())
                .ForMember(d => d.GemeinkostenLohn, opt => opt.Ignore());
        });

        // ProjectTo turns the mapping into the SQL select, so only the mapped columns are read. A
        // null result covers both a missing project and one hidden by the restrictions.
        return await (await CreateZugriffQueryAsync()).Where(p => p.ProjNr == projektnummer)
                   .ProjectTo<DtoProjektInfo>(mapper).FirstOrDefaultAsync()
               ?? throw new AlvedorDataException($"Das Projekt \"{projektnummer}\" wurde nicht gefunden oder darf nicht angezeigt werden.");
    }

    /// <summary>Ändert die Bezeichnung eines bestehenden Projekts.</summary>
    public async Task<DtoProjekt> SaveProjektAsync(DtoProjekt dto)
    {
        _logger.LogTrace("{Method} ({@dto})", nameof(SaveProjektAsync), dto);

        // The write right is checked first, then the read right together with the project
        // restriction. A user may edit only projects they can also see.
        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Aufruf, RechtLevel.Schreiben);
        await EnsureProjektZugriffAsync(dto.ProjNr);

        // The row is loaded as a tracked entity, so the changes below are written by
        // SaveChangesAsync.
        var projekt = await _ctx.Projekt.FirstAsync(p => p.ProjNr == dto.ProjNr);
        projekt.ProjBezeichnung = dto.ProjBezeichnung;
        // The edit user and time are stamped on every save, even when the description is
        // unchanged.
        projekt.EditUser = _benutzerContext.Anmeldekuerzel;
        projekt.EditDate = DateTime.Now;
        await _ctx.SaveChangesAsync();

        // The result is reloaded from the database, which runs the access check a second time.
        return await LoadProjektAsync(dto.ProjNr);
    }

    public async Task<IEnumerable<DtoSearchResultProjekt>> SearchAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchAsync), searchTerm);

        var query = await CreateSearchQueryAsync(searchTerm);
        // A null query means an empty search term or no read right; both give an empty list
        // instead of an exception.
        if (query == null)
        {
            return [];
        }

        return await query.OrderBy(p => p.ProjNr)
            .Select(p => new DtoSearchResultProjekt
            {
                ProjNr = p.ProjNr,
                ProjBezeichnung = p.ProjBezeichnung,
                ProjAdr = p.ProjAdr,
                RechAdr = p.RechAdr,
                ArchAdr = p.ArchAdr,
                BauHrAdr = p.BauHrAdr,
                AuftragStatus = p.AuftragStatus
            })
            .ToListAsync();
    }

    /// <summary>Die in Projekten eingetragenen Sachbearbeiter.</summary>
    public async Task<IEnumerable<IOptionItem<string>>> LoadSachbearbeiterAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadSachbearbeiterAsync));

        // Null and empty names are excluded, then the names are de-duplicated and sorted. Each
        // name serves as both key and label of its option.
        var sachbearbeiter = await _ctx.Projekt.Where(p => p.SachBearb != null && p.SachBearb != "")
            .Select(p => p.SachBearb).Distinct().OrderBy(s => s).ToListAsync();
        return sachbearbeiter.Select(s => new DtoOptionItem<string>(s, s));
    }

    /// <summary>Die Kategorien (ohne Qualifikationen) des Kategorienverzeichnisses.</summary>
    public async Task<IEnumerable<IOptionItem<string>>> LoadKategorienAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadKategorienAsync));

        // With C# null semantics, which EF Core reproduces by default, rows with a null
        // Qualifikation flag are kept too; only rows flagged true are excluded.
        var kategorien = await _ctx.KategorienVerzeichnisStruktur.Where(k => k.Qualifikation != true)
            .OrderBy(k => k.KategorieKeyGes).Select(k => new { k.KategorieKeyGes, k.KategorieBez }).ToListAsync();
        return kategorien.Select(k => new DtoOptionItem<string>(k.KategorieKeyGes, k.KategorieBez));
    }

    /// <summary>Projekte zu allen Wörtern des Suchbegriffs; null ohne Suchbegriff oder ohne Recht auf Projekte.</summary>
    public async Task<IQueryable<Projekt>> CreateSearchQueryAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(CreateSearchQueryAsync), searchTerm);

        if (string.IsNullOrWhiteSpace(searchTerm) || !await _rechtService.IsZugriffErlaubtAsync(Recht.Projekt_Aufruf, RechtLevel.Lesen))
        {
            return null;
        }

        // Each space-separated word adds its own Where clause, so words combine with AND while the
        // fields combine with OR. For "Müller Bad", a project passes only if some field contains
        // "Müller" and some field contains "Bad". RemoveEmptyEntries keeps double spaces from
        // adding an empty term, which Contains would match everywhere. The seed of the Aggregate
        // is the access-restricted query.
        return searchTerm.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Aggregate(await CreateZugriffQueryAsync(), (current, term) => current
                .Where(p => p.ProjNr.Contains(term)
                            || p.ProjBezeichnung.Contains(term)
                            || p.ExterneAuftragsnr.Contains(term)
                            || p.Auftraggeber.Contains(term)
                            || p.ProjektAdresse.AdrNrGes.Contains(term)
                            || p.ProjektAdresse.Name.Contains(term)
                            || p.ProjektAdresse.Strasse.Contains(term)
                            || p.Kategorie.KategorieBez.Contains(term)));
    }

    /// <summary>
    /// A new dictionary is built on every call, so a caller may change its copy without affecting
    /// others.
    /// </summary>
    public IDictionary<ProjektHauptstatus, string> GetHauptstatusLookup() => new Dictionary<ProjektHauptstatus, string>
    {
        { ProjektHauptstatus.NochNichtVergeben, "Noch nicht vergeben" },
        { ProjektHauptstatus.NichtErhalten, "Nicht erhalten" },
        { ProjektHauptstatus.NeuAusgeschrieben, "Neu ausgeschrieben" },
        { ProjektHauptstatus.Ersatzangebot, "Ersatzangebot" },
        { ProjektHauptstatus.Zurueckgestellt, "Zurückgestellt" },
        { ProjektHauptstatus.NichtErhaltenZuTeuer, "Nicht erhalten (zu teuer)" },
        { ProjektHauptstatus.NichtErhaltenSonstigeGruende, "Nicht erhalten (sonstige Gründe)" },
        { ProjektHauptstatus.Zugesagt, "Zugesagt" },
        { ProjektHauptstatus.Erhalten, "Erhalten" },
        { ProjektHauptstatus.Abgeschlossen, "Abgeschlossen" }
    };

    public IDictionary<NachtragStatus, string> GetNachtragStatusLookup() => new Dictionary<NachtragStatus, string>
    {
        { NachtragStatus.Erfasst, "Erfasst" },
        { NachtragStatus.Angeboten, "Angeboten" },
        { NachtragStatus.Beauftragt, "Beauftragt" },
        { NachtragStatus.Abgelehnt, "Abgelehnt" }
    };

    /// <summary>Recht auf Projekte und das Projekt liegt in den Beschränkungen des Benutzers; sonst eine Ausnahme.</summary>
    public async Task EnsureProjektZugriffAsync(string projektnummer)
    {
        _logger.LogTrace("{Method} ({projektnummer})", nameof(EnsureProjektZugriffAsync), projektnummer);

        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Aufruf, RechtLevel.Lesen);
        // The check runs against the restricted query. A missing project and a forbidden one
        // therefore raise the same exception, and the caller cannot tell them apart.
        if (!await (await CreateZugriffQueryAsync()).AnyAsync(p => p.ProjNr == projektnummer))
        {
            throw new AlvedorUnauthorizedAccessException($"Kein Zugriff auf das Projekt \"{projektnummer}\" oder es existiert nicht.");
        }
    }

    /// <summary>
    /// A null filter from the rights service means no restriction of that kind.
    /// </summary>
    private async Task<IQueryable<Projekt>> CreateZugriffQueryAsync()
    {
        IQueryable<Projekt> query = _ctx.Projekt;

        var projektzugriff = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
        if (projektzugriff != null)
        {
            query = query.Where(projektzugriff);
        }

        var adresszugriff = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
        // Each address restriction is added as a separate Where, so a project must satisfy all of
        // them. For example, two address filters plus a project filter give three conditions
        // joined with AND.
        return adresszugriff == null ? query : adresszugriff.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
    }
}
