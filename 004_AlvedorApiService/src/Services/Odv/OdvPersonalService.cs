/*
 * Loads staff records as DTOs, either every record changed since an optional reference date or a
 * single one by personnel number, after checking view access for the Fremddienstleister right.
 * Both loaders build a fresh AutoMapper projection configuration and let the Personal query
 * project straight into DtoPersonal. They then collect the category keys of the returned
 * qualifications and fetch the matching categories in a second query. Each qualification DTO whose
 * key matched is filled with that category's id and label.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Odv;

internal class OdvPersonalService : IOdvPersonalService
{
    private readonly ILogger<OdvPersonalService> _logger;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;

    public OdvPersonalService(ILogger<OdvPersonalService> logger, IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory, IAlvedorContext ctx)
    {
        _logger = logger;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _ctx = ctx;
    }

    public async Task<IEnumerable<DtoPersonal>> LoadPersonalAsync(DateTime? referenz)
    {
        _logger.LogTrace("{Method} ({referenz})", nameof(LoadPersonalAsync), referenz);

        // The access check is awaited before the mapper is built or any data is read.
        await _rechtService.EnsureZugriffAsync(Recht.Fremddienstleister, RechtLevel.Einsehen);

        var mapper = CreateMapper();

        // With no referenz every record is returned. Otherwise the change date, or the capture
        // date when no change was recorded, must be on or after referenz. Example: DatumAenderung
        // null, DatumErfasst 10 March and referenz 1 March means the record is included.
        var personals = await _ctx.Personal.Where(p => !referenz.HasValue || (p.DatumAenderung == null ? p.DatumErfasst : p.DatumAenderung) >= referenz)
            .ProjectTo<DtoPersonal>(mapper)
            .ToListAsync();

        // Empty or null keys are dropped before the category query. Duplicates are kept, which
        // only repeats values in the filter list.
        var qualifikationen = personals.SelectMany(p => p.Qualifikationen)
            .Select(q => q.KategorieKuerzel)
            .Where(q => !string.IsNullOrEmpty(q));

        var kategorien = await LoadKategorienAsync(qualifikationen);

        // Qualifications without a matching category keep IdVz and KategorieBezeichnung as the
        // projection left them.
        foreach (var personalQualifikation in personals.SelectMany(p => p.Qualifikationen))
        {
            SetKategorie(kategorien, personalQualifikation);
        }

        return personals;
    }

    public async Task<DtoPersonal> LoadPersonalAsync(int personalNr)
    {
        _logger.LogTrace("{Method} ({personalNr})", nameof(LoadPersonalAsync), personalNr);

        await _rechtService.EnsureZugriffAsync(Recht.Fremddienstleister, RechtLevel.Einsehen);

        var mapper = CreateMapper();

        var personal = await _ctx.Personal.Where(p => p.PersonalNr == personalNr)
            .ProjectTo<DtoPersonal>(mapper)
            .FirstOrDefaultAsync();

        // FirstOrDefaultAsync yields null when no row has this number, and that case is reported
        // as a data exception.
        if (personal == null)
        {
            throw new AlvedorDataException($"Personal mit PersonalNr \"{personalNr}\" wurde nicht gefunden.");
        }

        var qualifikationen = personal.Qualifikationen
            .Select(q => q.KategorieKuerzel)
            .Where(q => !string.IsNullOrEmpty(q));

        var kategorien = await LoadKategorienAsync(qualifikationen);

        foreach (var personalQualifikation in personal.Qualifikationen)
        {
            SetKategorie(kategorien, personalQualifikation);
        }

        return personal;

    }

    private IConfigurationProvider CreateMapper()
    {
        return _mapperConfigurationFactory.Create(cfg =>
        {
            // Urlaubsanspruch uses the Jahreswerte entry for the current year and falls back to 0
            // when there is none. UrlaubsanspruchVorjahr uses the previous year and stays null
            // instead. In 2024 these are the 2024 and 2023 entries.
            cfg.CreateMap<Model.Entities.Personal.Personal, DtoPersonal>()
                .ForMember(d => d.Urlaubsanspruch, opt => opt.MapFrom(e => e.Jahreswerte.FirstOrDefault(j => j.JahresZahl == DateTime.Today.Year) == null ? 0 : (decimal?)e.Jahreswerte.FirstOrDefault(j => j.JahresZahl == DateTime.Today.Year)!.UrlaubsAnspruch))
                .ForMember(d => d.UrlaubsanspruchVorjahr, opt => opt.MapFrom(e => e.Jahreswerte.FirstOrDefault(j => j.JahresZahl == DateTime.Today.Year - 1) == null ? null : (decimal?)e.Jahreswerte.FirstOrDefault(j => j.JahresZahl == DateTime.Today.Year - 1)!.UrlaubsAnspruch))
                .ForMember(d => d.ArbeitszeitMontag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.MonArbZt))
                .ForMember(d => d.ArbeitszeitDienstag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.DieArbZt))
                .ForMember(d => d.ArbeitszeitMittwoch, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.MitArbZt))
                .ForMember(d => d.ArbeitszeitDonnerstag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.DonArbZt))
                .ForMember(d => d.ArbeitszeitFreitag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.FreArbZt))
                .ForMember(d => d.ArbeitszeitSamstag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.SamArbZt))
                .ForMember(d => d.ArbeitszeitSonntag, opt => opt.MapFrom(e => (decimal)e.RegelArbeitszeit!.SonArbZt));
            // Only the key is mapped here. IdVz and KategorieBezeichnung are filled later by
            // SetKategorie from the separate category query.
            cfg.CreateMap<PersonalQualifikation, DtoPersonalQualifikation>()
                .ForMember(d => d.KategorieKuerzel, opt => opt.MapFrom(e => e.Kategorie));
        });            
    }

    /// <summary>
    /// Returns key, IdVz and label for qualification-flagged directory entries whose
    /// KategorieKeyGes is among the given keys. An empty key list gives an empty result.
    /// </summary>
    private Task<List<(string Schluessel, int KategorieId, string Bezeichnung)>> LoadKategorienAsync(IEnumerable<string> qualifikationen)
    {
        return _ctx.KategorienVerzeichnisStruktur.Where(k => k.Qualifikation == true)
            .Where(k => qualifikationen.Contains(k.KategorieKeyGes))
            .Select(k => new ValueTuple<string, int, string>(k.KategorieKeyGes, k.IdVz, k.KategorieBez))
            .ToListAsync();
    }

    private static void SetKategorie(List<(string Schluessel, int KategorieId, string Bezeichnung)> kategorien,
        DtoPersonalQualifikation personalQualifikation)
    {
        // The early return leaves the DTO untouched when no key matches. When several entries
        // share a key, the first one in the list is used.
        if (kategorien.All(k => k.Schluessel != personalQualifikation.KategorieKuerzel))
        {
            return;
        }

        var (_, kategorieId, bezeichnung) = kategorien.First(k => k.Schluessel == personalQualifikation.KategorieKuerzel);

        personalQualifikation.IdVz = kategorieId;
        personalQualifikation.KategorieBezeichnung = bezeichnung;
    }
}
