/*
 * Serves the master data of maintenance installations in three kinds (Einzel-, Gruppen- and
 * Rahmenanlagen) from the IAlvedorContext. It loads, text-searches, saves and deletes them, links
 * them into a Rahmen → Gruppe → Anlage tree, and handles their pictures, special prices and the
 * data for printing an installation list. Every public method awaits a Wartung_Allgemein
 * permission check at read, write or delete level before it queries or changes the context. Reads
 * use AutoMapper configurations obtained from the mapper factory, either projected in SQL with
 * ProjectTo or applied in memory after entities are loaded. Writes change tracked entities and end
 * with one SaveChangesAsync per call, stamping the user from the user context and drawing new
 * numbers from the number-range service when none is given.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.Struktur;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

/// <summary>
/// Stammdaten des Wartungswesens: Einzel-, Gruppen- und Rahmenanlagen (Laden, Suchen, Speichern, Löschen, Struktur,
/// Zuordnungen), ihre Bilder, Sonderpreise, Projekte und die Druckinfos der Anlagenlistung.
/// Geschrieben nach dem Vertrag <see cref="IWartungService"/> und seinen DTOs (keine Kopie im Repository).
/// </summary>
internal class WartungService : IWartungService
{
    /// <summary>
    /// Cap per installation kind, applied in SQL with Take after sorting by AnlagenNr. SearchAsync
    /// combines three kinds, so it can return up to 150 hits. LoadAnlagenAsync is capped the same
    /// way because it goes through the same helpers.
    /// </summary>
    private const int MaxSuchergebnisse = 50;

    private readonly ILogger<WartungService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;
    /// <summary>
    /// Supplies the Anmeldekuerzel written into ErfasstUser or GeaendertUser whenever an
    /// installation is created or changed.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    /// <summary>
    /// Hands out the next number of a number range when an installation is saved without an
    /// AnlagenNr.
    /// </summary>
    private readonly INummernkreisService _nummernkreisService;
    private readonly IWartungEinstellungService _einstellungService;
    private readonly IWartungInfosAnzahlService _infosAnzahlService;
    private readonly IWartungGeraeteMaskenService _geraeteMaskenService;
    private readonly IRegieStatusService _regieStatusService;

    public WartungService(
        ILogger<WartungService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService,
        IBenutzerContext benutzerContext,
        INummernkreisService nummernkreisService,
        IWartungEinstellungService einstellungService,
        IWartungInfosAnzahlService infosAnzahlService,
        IWartungGeraeteMaskenService geraeteMaskenService,
        IRegieStatusService regieStatusService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
        _benutzerContext = benutzerContext;
        _nummernkreisService = nummernkreisService;
        _einstellungService = einstellungService;
        _infosAnzahlService = infosAnzahlService;
        _geraeteMaskenService = geraeteMaskenService;
        _regieStatusService = regieStatusService;
    }

    /// <summary>
    /// Read-level check on the Wartung_Allgemein right, awaited by the loading, search and print
    /// methods before their first query.
    /// </summary>
    private Task EnsureLesenAsync() => _rechtService.EnsureZugriffAsync(Recht.Wartung_Allgemein, RechtLevel.Lesen);

    /// <summary>
    /// Write-level check, awaited by every method that saves, renames or links data.
    /// </summary>
    private Task EnsureSchreibenAsync() => _rechtService.EnsureZugriffAsync(Recht.Wartung_Allgemein, RechtLevel.Schreiben);

    /// <summary>
    /// Delete-level check, awaited by the three installation deletions and by the picture deletion.
    /// </summary>
    private Task EnsureLoeschenAsync() => _rechtService.EnsureZugriffAsync(Recht.Wartung_Allgemein, RechtLevel.Loeschen);

    /// <summary>
    /// Map configuration for the detail DTOs, requested from the factory anew on every access of
    /// the property. The three Load…anlageAsync methods hand it to ProjectTo, so the mapping runs
    /// as part of the SQL query.
    /// </summary>
    private IConfigurationProvider AnlageDetailsMapper => _mapperConfigurationFactory.Create(cfg => cfg.MapAnlageDetails());

    #region Laden

    /// <summary>
    /// Projects the one installation with this number into DtoAnlage and throws
    /// AlvedorDataException when none exists. It then sets three values after the projection,
    /// costing two more queries: whether an active contract exists, and the next due maintenance
    /// both as a date and as text.
    /// </summary>
    public async Task<DtoAnlage> LoadAnlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadAnlageAsync), anlagenNr);
        await EnsureLesenAsync();

        var anlage = await _ctx.WartungAnlagen
                         .Where(a => a.AnlagenNr == anlagenNr)
                         .ProjectTo<DtoAnlage>(AnlageDetailsMapper)
                         .FirstOrDefaultAsync()
                     ?? throw new AlvedorDataException($"Die Wartungsanlage \"{anlagenNr}\" existiert nicht.");

        // Contracts are filtered by kind as well, so contracts of a Gruppe or Rahmen stored under
        // the same number are not counted for this Einzelanlage.
        var vertraege = await _ctx.WartungVertraege.Where(v => v.AnlagenNummer == anlagenNr && v.Anlagenart == Anlagenart.Anlage).ToListAsync();
        anlage.AktiverVertragVorhanden = Extensions.MappingExpressionExtensions.WartungExtensions.HatAktivenVertrag(vertraege);

        var intervalle = await _ctx.WartungIntervalle.Where(i => i.AnlagenNummer == anlagenNr).ToListAsync();
        // The intervals are evaluated in memory by an extension. NaechsteWartungInfo is then that
        // date in the short date format ("d") of the current culture, or null when no date
        // results.
        anlage.NaechsteWartungFaelligAm = intervalle.GetNaechsteWartungAmSortiertNachHersteller();
        anlage.NaechsteWartungInfo = anlage.NaechsteWartungFaelligAm?.ToString("d");

        return anlage;
    }

    /// <summary>
    /// Same pattern as LoadAnlageAsync for a Gruppenanlage, but without the interval lookup: only
    /// the active-contract flag is set afterwards, from contracts of kind Gruppe.
    /// </summary>
    public async Task<DtoGruppenanlage> LoadGruppenanlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadGruppenanlageAsync), anlagenNr);
        await EnsureLesenAsync();

        var gruppe = await _ctx.WartungGruppenanlagen
                         .Where(a => a.AnlagenNr == anlagenNr)
                         .ProjectTo<DtoGruppenanlage>(AnlageDetailsMapper)
                         .FirstOrDefaultAsync()
                     ?? throw new AlvedorDataException($"Die Gruppenanlage \"{anlagenNr}\" existiert nicht.");

        var vertraege = await _ctx.WartungVertraege.Where(v => v.AnlagenNummer == anlagenNr && v.Anlagenart == Anlagenart.Gruppe).ToListAsync();
        gruppe.AktiverVertragVorhanden = Extensions.MappingExpressionExtensions.WartungExtensions.HatAktivenVertrag(vertraege);

        return gruppe;
    }

    /// <summary>
    /// Same pattern for a Rahmenanlage. Only the active-contract flag is set afterwards, from
    /// contracts of kind Rahmen.
    /// </summary>
    public async Task<DtoRahmenanlage> LoadRahmenanlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadRahmenanlageAsync), anlagenNr);
        await EnsureLesenAsync();

        var rahmen = await _ctx.WartungRahmenanlagen
                         .Where(a => a.AnlagenNr == anlagenNr)
                         .ProjectTo<DtoRahmenanlage>(AnlageDetailsMapper)
                         .FirstOrDefaultAsync()
                     ?? throw new AlvedorDataException($"Die Rahmenanlage \"{anlagenNr}\" existiert nicht.");

        var vertraege = await _ctx.WartungVertraege.Where(v => v.AnlagenNummer == anlagenNr && v.Anlagenart == Anlagenart.Rahmen).ToListAsync();
        rahmen.AktiverVertragVorhanden = Extensions.MappingExpressionExtensions.WartungExtensions.HatAktivenVertrag(vertraege);

        return rahmen;
    }

    /// <summary>
    /// Collects the non-empty Selekt values of all three kinds as one sorted list without
    /// duplicates. GetSetupAsync uses it for its Selekts list.
    /// </summary>
    public async Task<IEnumerable<string>> LoadSelektsAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadSelektsAsync));
        await EnsureLesenAsync();

        // Union already removes duplicates in SQL. The Where on the combined set drops null and
        // empty values from all three sources at once.
        var selekts = await _ctx.WartungAnlagen.Select(a => a.Selekt)
            .Union(_ctx.WartungGruppenanlagen.Select(a => a.Selekt))
            .Union(_ctx.WartungRahmenanlagen.Select(a => a.Selekt))
            .Where(s => s != null && s != "")
            .ToListAsync();

        // Distinct and OrderBy run again in memory with the default string comparer. Example:
        // stored values "B", "A", "B" and "" come back as "A", "B".
        return selekts.Distinct().OrderBy(s => s).ToList();
    }

    /// <summary>
    /// Only Einzelanlagen are read here. Non-empty fuel kinds are deduplicated and sorted in SQL.
    /// </summary>
    public async Task<IEnumerable<string>> LoadBrennstoffartenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadBrennstoffartenAsync));
        await EnsureLesenAsync();

        return await _ctx.WartungAnlagen
            .Where(a => a.Brennstoffart != null && a.Brennstoffart != "")
            .Select(a => a.Brennstoffart!)
            .Distinct()
            .OrderBy(b => b)
            .ToListAsync();
    }

    /// <summary>
    /// Gathers every lookup list needed to edit installations into one DTO. The awaits in the
    /// initializer run one after another in written order, each finishing before the next query
    /// starts. LoadBrennstoffartenAsync and LoadSelektsAsync repeat the read check on their own.
    /// </summary>
    public async Task<DtoSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));
        await EnsureLesenAsync();

        // Only number and label are selected (personnel number and name for fitters), then wrapped
        // as option items in memory. Departments are sorted by number, fitters by name.
        var abteilungen = await _ctx.ErlGrp.OrderBy(e => e.AbtNr).Select(e => new { e.AbtNr, e.Bezeichnung }).ToListAsync();
        var monteure = await _ctx.Personal.OrderBy(p => p.Name).Select(p => new { p.PersonalNr, p.Name }).ToListAsync();

        // Faelligkeiten casts the enum keys of the lookup to int, so the dictionary keys are plain
        // numbers. IntervallSelekts and VertragSelekts are built like LoadBrennstoffartenAsync:
        // distinct non-empty values sorted in SQL.
        return new DtoSetup
        {
            Einstellungen = await _einstellungService.LoadEinstellungenAsync(),
            Abteilungen = abteilungen.Select(a => (IOptionItem<int>)new DtoOptionItem<int>(a.AbtNr, a.Bezeichnung)).ToList(),
            Brennstoffarten = await LoadBrennstoffartenAsync(),
            Selekts = await LoadSelektsAsync(),
            LogbuchArten = await _einstellungService.LoadLogbuchArtenAsync(),
            MessdatenArten = await _einstellungService.LoadMessdatenArtenAsync(),
            AdresszuordnungArten = await _einstellungService.LoadAdresszuordnungArtenAsync(),
            Faelligkeiten = _infosAnzahlService.GetFaelligkeitenLookup().ToDictionary(f => (int)f.Key, f => f.Value),
            Monteure = monteure.Select(m => (IOptionItem<int>)new DtoOptionItem<int>(m.PersonalNr, m.Name)).ToList(),
            IntervallSelekts = await _ctx.WartungIntervalle.Where(i => i.Selekt != null && i.Selekt != "").Select(i => i.Selekt!).Distinct().OrderBy(s => s).ToListAsync(),
            VertragSelekts = await _ctx.WartungVertraege.Where(v => v.Selekt != null && v.Selekt != "").Select(v => v.Selekt).Distinct().OrderBy(s => s).ToListAsync(),
            Status = await _regieStatusService.GetAuftragStatusAsync(),
            GeraeteMasken = await _geraeteMaskenService.LoadGeraeteMaskenAsync(),
        };
    }

    #endregion

    #region Suche

    /// <summary>
    /// Splits the search term at spaces and adds one Where per word, so every word must occur in at
    /// least one of AnlagenNr, Bezeichnung, Rufname, Selekt or Bemerkung. Example: "Kessel Nord"
    /// yields conditions with "%Kessel%" and "%Nord%". An installation named "Kessel" with Rufname
    /// "Nord" matches; one with only "Kessel" does not. A null, empty or all-blank term adds no
    /// condition, so the query stays unfiltered.
    /// </summary>
    private static IQueryable<T> WhereSuchbegriff<T>(IQueryable<T> query, string searchTerm) where T : AnlageBase
    {
        // RemoveEmptyEntries together with TrimEntries drops the empty pieces that leading,
        // trailing or repeated spaces would otherwise leave.
        foreach (var teil in (searchTerm ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            // The pattern is a fresh local in each iteration, so each lambda captures its own
            // value. A single variable reassigned in the loop would make every condition use the
            // last word when the query runs.
            var like = $"%{teil}%";
            query = query.Where(a =>
                   EF.Functions.Like(a.AnlagenNr, like)
                || EF.Functions.Like(a.Bezeichnung, like)
                || EF.Functions.Like(a.Rufname, like)
                || EF.Functions.Like(a.Selekt, like)
                || EF.Functions.Like(a.Bemerkung, like));
        }

        return query;
    }

    /// <summary>
    /// One configuration holds the search maps of all three kinds, so one mapper can turn any of
    /// the loaded entity lists into DtoSearchResultWartung. It is requested from the factory on
    /// each access.
    /// </summary>
    private IConfigurationProvider SucheMapper => _mapperConfigurationFactory.Create(cfg =>
    {
        cfg.MapAnlageSearch();
        cfg.MapGruppeSearch();
        cfg.MapRahmenSearch();
    });

    // Die Abbildungen der Suche rufen Methoden auf (aktiver Vertrag, nächste Fälligkeit): erst die Entitäten laden, dann abbilden.
    private async Task<List<DtoSearchResultWartung>> SucheAnlagenAsync(IQueryable<WartungAnlage> query)
    {
        // Sort and limit apply to the installations themselves. The contracts and intervals they
        // need are loaded in separate SQL statements through AsSplitQuery, so these collections do
        // not multiply the rows of the root query. The map then runs in memory.
        var anlagen = await query.OrderBy(a => a.AnlagenNr).Take(MaxSuchergebnisse)
            .Include(a => a.Vertraege).Include(a => a.Intervalle).AsSplitQuery().ToListAsync();
        return SucheMapper.CreateMapper().Map<List<DtoSearchResultWartung>>(anlagen);
    }

    private async Task<List<DtoSearchResultWartung>> SucheGruppenanlagenAsync(IQueryable<WartungGruppenanlage> query)
    {
        // Gruppenanlagen load only their contracts before the in-memory map, not intervals.
        var gruppen = await query.OrderBy(a => a.AnlagenNr).Take(MaxSuchergebnisse).Include(a => a.Vertraege).AsSplitQuery().ToListAsync();
        return SucheMapper.CreateMapper().Map<List<DtoSearchResultWartung>>(gruppen);
    }

    private async Task<List<DtoSearchResultWartung>> SucheRahmenanlagenAsync(IQueryable<WartungRahmenanlage> query)
    {
        // Rahmenanlagen, like groups, load only their contracts before mapping.
        var rahmen = await query.OrderBy(a => a.AnlagenNr).Take(MaxSuchergebnisse).Include(a => a.Vertraege).AsSplitQuery().ToListAsync();
        return SucheMapper.CreateMapper().Map<List<DtoSearchResultWartung>>(rahmen);
    }

    /// <summary>
    /// Runs the word filter against each kind and appends the hits in the fixed order
    /// Einzelanlagen, Gruppen, Rahmen. Each block is ordered by AnlagenNr and holds at most
    /// MaxSuchergebnisse entries, so the result as a whole is not sorted.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartung>> SearchAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchAsync), searchTerm);
        await EnsureLesenAsync();

        var ergebnis = new List<DtoSearchResultWartung>();
        ergebnis.AddRange(await SucheAnlagenAsync(WhereSuchbegriff(_ctx.WartungAnlagen, searchTerm)));
        ergebnis.AddRange(await SucheGruppenanlagenAsync(WhereSuchbegriff(_ctx.WartungGruppenanlagen, searchTerm)));
        ergebnis.AddRange(await SucheRahmenanlagenAsync(WhereSuchbegriff(_ctx.WartungRahmenanlagen, searchTerm)));
        return ergebnis;
    }

    /// <summary>
    /// Same filter, limit and mapping as the Gruppen part of SearchAsync.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartung>> SearchGruppenanlagenAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchGruppenanlagenAsync), searchTerm);
        await EnsureLesenAsync();

        return await SucheGruppenanlagenAsync(WhereSuchbegriff(_ctx.WartungGruppenanlagen, searchTerm));
    }

    /// <summary>
    /// Same filter, limit and mapping as the Rahmen part of SearchAsync.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartung>> SearchRahmenanlagenAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchRahmenanlagenAsync), searchTerm);
        await EnsureLesenAsync();

        return await SucheRahmenanlagenAsync(WhereSuchbegriff(_ctx.WartungRahmenanlagen, searchTerm));
    }

    /// <summary>
    /// Loads search results for given numbers instead of a search term: the list is split by kind
    /// and each kind is fetched by exact number. Numbers that do not exist are missing from the
    /// result. Because the search helpers still apply Take, more than 50 numbers of one kind return
    /// only the first 50 by AnlagenNr.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartung>> LoadAnlagenAsync(IList<DtoAnlageInfo> anlagenInfo)
    {
        _logger.LogTrace("{Method} ({anlagenInfo})", nameof(LoadAnlagenAsync), anlagenInfo);
        await EnsureLesenAsync();

        var anlagen = anlagenInfo.GetAnlagen(Anlagenart.Anlage);
        var gruppen = anlagenInfo.GetAnlagen(Anlagenart.Gruppe);
        var rahmen = anlagenInfo.GetAnlagen(Anlagenart.Rahmen);

        var ergebnis = new List<DtoSearchResultWartung>();
        // A kind without numbers is skipped, so its query is not sent at all.
        if (anlagen.Count > 0) ergebnis.AddRange(await SucheAnlagenAsync(_ctx.WartungAnlagen.Where(a => anlagen.Contains(a.AnlagenNr))));
        if (gruppen.Count > 0) ergebnis.AddRange(await SucheGruppenanlagenAsync(_ctx.WartungGruppenanlagen.Where(a => gruppen.Contains(a.AnlagenNr))));
        if (rahmen.Count > 0) ergebnis.AddRange(await SucheRahmenanlagenAsync(_ctx.WartungRahmenanlagen.Where(a => rahmen.Contains(a.AnlagenNr))));
        return ergebnis;
    }

    /// <summary>
    /// Finds every installation in which the address short code appears in any address role and
    /// projects each hit in SQL with its latest active contract. Einzel- and Gruppenanlagen are
    /// checked against eight roles, Rahmenanlagen only against Rechnung and Eigentuemer. Paging
    /// happens in memory, after all three lists are loaded and merged.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartungWithLatestActiveVertrag>> LoadAnlageZuAdresseAsync(string adresskuerzel, int? offset = null, int? count = null)
    {
        _logger.LogTrace("{Method} ({adresskuerzel}, {offset}, {count})", nameof(LoadAnlageZuAdresseAsync), adresskuerzel, offset, count);
        await EnsureLesenAsync();

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAnlageWithLatestVertrag();
            cfg.MapGruppeWithLatestVertrag();
            cfg.MapRahmenWithLatestVertrag();
            cfg.MapWartungVertraegeBaseAnlagearten();
        });

        var anlagen = await _ctx.WartungAnlagen
            .Where(a => a.AdresseAnlageKuerzel == adresskuerzel || a.AdresseRechnungKuerzel == adresskuerzel || a.AdresseEigentuemerKuerzel == adresskuerzel
                     || a.AdresseHausmeisterKuerzel == adresskuerzel || a.AdresseHausverwalterKuerzel == adresskuerzel || a.AdresseMieterKuerzel == adresskuerzel
                     || a.AdressePaechterKuerzel == adresskuerzel || a.AdresseLeistungsempfaengerKuerzel == adresskuerzel)
            .ProjectTo<DtoSearchResultWartungWithLatestActiveVertrag>(mapper)
            .ToListAsync();
        var gruppen = await _ctx.WartungGruppenanlagen
            .Where(a => a.AdresseAnlageKuerzel == adresskuerzel || a.AdresseRechnungKuerzel == adresskuerzel || a.AdresseEigentuemerKuerzel == adresskuerzel
                     || a.AdresseHausmeisterKuerzel == adresskuerzel || a.AdresseHausverwalterKuerzel == adresskuerzel || a.AdresseMieterKuerzel == adresskuerzel
                     || a.AdressePaechterKuerzel == adresskuerzel || a.AdresseLeistungsempfaengerKuerzel == adresskuerzel)
            .ProjectTo<DtoSearchResultWartungWithLatestActiveVertrag>(mapper)
            .ToListAsync();
        var rahmen = await _ctx.WartungRahmenanlagen
            .Where(a => a.AdresseRechnungKuerzel == adresskuerzel || a.AdresseEigentuemerKuerzel == adresskuerzel)
            .ProjectTo<DtoSearchResultWartungWithLatestActiveVertrag>(mapper)
            .ToListAsync();

        // The merged list is sorted by AnlagenNr across kinds before offset and count cut out the
        // page. Example: 3 Anlagen, 2 Gruppen and 1 Rahmen give 6 entries; offset 2 with count 3
        // returns the third to fifth by number. Without offset the page starts at the first entry;
        // without count it runs to the end.
        IEnumerable<DtoSearchResultWartungWithLatestActiveVertrag> alle = anlagen.Concat(gruppen).Concat(rahmen).OrderBy(a => a.AnlagenNr);
        if (offset.HasValue) alle = alle.Skip(offset.Value);
        if (count.HasValue) alle = alle.Take(count.Value);
        return alle.ToList();
    }

    #endregion

    #region Bilder

    /// <summary>
    /// Picks the picture table for a kind as AnlagenBild, so the picture methods can query both
    /// tables alike. Rahmen and any other kind throw AlvedorDataException.
    /// </summary>
    private IQueryable<AnlagenBild> Bilder(Anlagenart art) => art switch
    {
        Anlagenart.Anlage => _ctx.WartungAnlagenBilder,
        Anlagenart.Gruppe => _ctx.WartungGruppenanlagenBilder,
        _ => throw new AlvedorDataException($"Bilder gibt es nur zu Einzel- und Gruppenanlagen, nicht zur Anlagenart {art}.")
    };

    /// <summary>
    /// Copies the stored picture into the upload DTO, including image data, content type and owning
    /// installation key.
    /// </summary>
    private static DtoAnlagenBildUpload ToUpload(AnlagenBild bild) => new()
    {
        Id = bild.Id,
        Bezeichnung = bild.Bezeichnung,
        KeyAnlage = bild.KeyAnlage,
        ContentType = bild.ContentType,
        Bild = bild.Bild,
    };

    /// <summary>
    /// Only the Id is matched, within the table of the given kind. The owning installation comes
    /// back in KeyAnlage, and a missing Id throws.
    /// </summary>
    public async Task<DtoAnlagenBildUpload> LoadAnlagenbildByIdAsync(Anlagenart art, int bildId)
    {
        _logger.LogTrace("{Method} ({art}, {bildId})", nameof(LoadAnlagenbildByIdAsync), art, bildId);
        await EnsureLesenAsync();

        var bild = await Bilder(art).FirstOrDefaultAsync(b => b.Id == bildId)
                   ?? throw new AlvedorDataException($"Das Anlagenbild {bildId} existiert nicht.");
        return ToUpload(bild);
    }

    public async Task<DtoAnlagenBildUpload> LoadAnlagenbildByIndexAsync(string anlagenNr, Anlagenart art, int bildIndex)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {art}, {bildIndex})", nameof(LoadAnlagenbildByIndexAsync), anlagenNr, art, bildIndex);
        await EnsureLesenAsync();

        // The index is zero-based over this installation's pictures ordered by Id. Example: with
        // Ids 12, 15 and 20, index 1 returns picture 15, while index 3 finds nothing and throws.
        var bild = await Bilder(art).Where(b => b.KeyAnlage == anlagenNr).OrderBy(b => b.Id).Skip(bildIndex).FirstOrDefaultAsync()
                   ?? throw new AlvedorDataException($"Die Anlage \"{anlagenNr}\" hat kein Bild mit dem Index {bildIndex}.");
        return ToUpload(bild);
    }

    /// <summary>
    /// Always inserts a new picture for the installation and never updates one. Entity type and
    /// table follow the kind, and anything but Anlage or Gruppe throws before anything is added.
    /// The returned Id is read after SaveChangesAsync has written the row.
    /// </summary>
    public async Task<int> SaveAnlagenbildAsync(string anlagenNr, Anlagenart anlagenart, DtoAnlagenBildUpload dtoAnlagenBildUpload)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(SaveAnlagenbildAsync), anlagenNr, anlagenart);
        await EnsureSchreibenAsync();

        AnlagenBild bild;
        switch (anlagenart)
        {
            // Adding to the context before the fields are set works, because tracked entities are
            // written with the values they hold at SaveChangesAsync.
            case Anlagenart.Anlage:
                var anlagenBild = new WartungAnlagenBild();
                _ctx.WartungAnlagenBilder.Add(anlagenBild);
                bild = anlagenBild;
                break;
            case Anlagenart.Gruppe:
                var gruppenBild = new WartungGruppenanlagenBild();
                _ctx.WartungGruppenanlagenBilder.Add(gruppenBild);
                bild = gruppenBild;
                break;
            default:
                throw new AlvedorDataException($"Bilder gibt es nur zu Einzel- und Gruppenanlagen, nicht zur Anlagenart {anlagenart}.");
        }

        // The picture is bound to the installation only through KeyAnlage; whether that
        // installation exists is not checked here.
        bild.KeyAnlage = anlagenNr;
        bild.Bezeichnung = dtoAnlagenBildUpload.Bezeichnung;
        bild.ContentType = dtoAnlagenBildUpload.ContentType;
        bild.Bild = dtoAnlagenBildUpload.Bild;

        await _ctx.SaveChangesAsync();
        return bild.Id;
    }

    /// <summary>
    /// Renames one picture. It must belong to the given installation, otherwise
    /// AlvedorDataException is thrown.
    /// </summary>
    public async Task SaveAnlagenbildBezeichnungAsync(string anlagenNr, Anlagenart art, int bildnummer, string bezeichnung)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {art}, {bildnummer}, {bezeichnung})", nameof(SaveAnlagenbildBezeichnungAsync), anlagenNr, art, bildnummer, bezeichnung);
        await EnsureSchreibenAsync();

        var bild = await Bilder(art).FirstOrDefaultAsync(b => b.KeyAnlage == anlagenNr && b.Id == bildnummer)
                   ?? throw new AlvedorDataException($"Die Anlage \"{anlagenNr}\" hat kein Bild {bildnummer}.");
        bild.Bezeichnung = bezeichnung;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Deletes one picture of the installation. A missing picture, or one belonging to another
    /// installation, is ignored without error, while a kind without pictures throws through Bilder.
    /// </summary>
    public async Task DeleteAnlagenbildAsync(string anlagenNr, Anlagenart art, int bildnummer)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {art}, {bildnummer})", nameof(DeleteAnlagenbildAsync), anlagenNr, art, bildnummer);
        await EnsureLoeschenAsync();

        var bild = await Bilder(art).FirstOrDefaultAsync(b => b.KeyAnlage == anlagenNr && b.Id == bildnummer);
        if (bild == null)
        {
            return;
        }

        // The found picture is removed through the table that matches its runtime type.
        switch (bild)
        {
            case WartungAnlagenBild anlagenBild:
                _ctx.WartungAnlagenBilder.Remove(anlagenBild);
                break;
            case WartungGruppenanlagenBild gruppenBild:
                _ctx.WartungGruppenanlagenBilder.Remove(gruppenBild);
                break;
        }
        await _ctx.SaveChangesAsync();
    }

    #endregion

    #region Speichern und Löschen

    /// <summary>Die Felder aller Anlagenarten (die Adressen als Kürzel, die Ansprechpartner als Id).</summary>
    private void UebernimmAnlageBase(DtoAnlageBase dto, AnlageBase entity, bool neu)
    {
        // Every shared field is overwritten from the DTO, so a null in the DTO clears the stored
        // value; there is no partial update here.
        entity.Abteilungsnummer = dto.Abteilungsnummer;
        entity.Bemerkung = dto.Bemerkung;
        entity.Bezeichnung = dto.Bezeichnung;
        entity.Benutzerfeld1 = dto.Benutzerfeld1;
        entity.Benutzerfeld2 = dto.Benutzerfeld2;
        entity.Benutzerfeld3 = dto.Benutzerfeld3;
        entity.Benutzerfeld4 = dto.Benutzerfeld4;
        entity.Benutzerfeld5 = dto.Benutzerfeld5;
        entity.Benutzerfeld6 = dto.Benutzerfeld6;
        entity.Benutzerfeld7 = dto.Benutzerfeld7;
        entity.Benutzerfeld8 = dto.Benutzerfeld8;
        entity.Benutzerfeld9 = dto.Benutzerfeld9;
        entity.Benutzerfeld10 = dto.Benutzerfeld10;
        entity.Benutzerfeld11 = dto.Benutzerfeld11;
        entity.Benutzerfeld12 = dto.Benutzerfeld12;
        entity.Benutzerfeld13 = dto.Benutzerfeld13;
        entity.Benutzerfeld14 = dto.Benutzerfeld14;
        entity.Benutzerfeld15 = dto.Benutzerfeld15;
        entity.Benutzerfeld16 = dto.Benutzerfeld16;
        entity.Benutzerfeld17 = dto.Benutzerfeld17;
        entity.Benutzerfeld18 = dto.Benutzerfeld18;
        entity.Benutzerfeld19 = dto.Benutzerfeld19;
        entity.Benutzerfeld20 = dto.Benutzerfeld20;
        // Addresses are stored by their short code. Kuerzel turns a missing address, or one with a
        // blank AdrNrGes, into null.
        entity.AdresseEigentuemerKuerzel = Kuerzel(dto.AdresseEigentuemer);
        entity.AnsprechpartnerIdEigentuemer = dto.AnsprechpartnerIdEigentuemer;
        entity.AdresseRechnungKuerzel = Kuerzel(dto.AdresseRechnung);
        entity.AnsprechpartnerIdRechnung = dto.AnsprechpartnerIdRechnung;
        entity.InfoText = dto.InfoText;
        entity.Monteur = dto.Monteur;
        entity.Selekt = dto.Selekt;
        entity.ZuProjNr = dto.ZuProjNr;
        entity.Rufname = dto.Rufname;
        entity.EntstandenAusProjNr = dto.EntstandenAusProjNr;
        entity.Ansprechzeiten = dto.Ansprechzeiten;
        entity.AnsprechpartnerVorOrt = dto.AnsprechpartnerVorOrt;
        entity.PositionAnsprechpartner = dto.PositionAnsprechpartner;
        entity.RufnummerAnsprechpartner = dto.RufnummerAnsprechpartner;
        entity.Organisation = dto.Organisation;
        entity.ZuBeachten = dto.ZuBeachten;
        entity.Kondition = dto.Kondition;

        // A new installation gets creation stamps and an existing one gets change stamps; the
        // other pair is left as it is. Times are local, from DateTime.Now.
        if (neu)
        {
            entity.ErfasstDatum = DateTime.Now;
            entity.ErfasstUser = _benutzerContext.Anmeldekuerzel;
        }
        else
        {
            entity.GeaendertDatum = DateTime.Now;
            entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
        }
    }

    /// <summary>
    /// Copies the fields of PhysicalAnlageBase: site address, further address roles with their
    /// contact persons, location, access and key data. In this class it is called for Einzel- and
    /// Gruppenanlagen, not for Rahmenanlagen.
    /// </summary>
    private static void UebernimmPhysicalAnlageBase(DtoPhysicalAnlageBase dto, PhysicalAnlageBase entity)
    {
        entity.AdresseAnlageKuerzel = Kuerzel(dto.AdresseAnlage);
        entity.AnsprechpartnerIdAnlage = dto.AnsprechpartnerIdAnlage;
        entity.AnlagenOrt = dto.AnlagenOrt;
        entity.AdresseHausmeisterKuerzel = Kuerzel(dto.AdresseHausmeister);
        entity.AnsprechpartnerIdHausmeister = dto.AnsprechpartnerIdHausmeister;
        entity.AdresseHausverwalterKuerzel = Kuerzel(dto.AdresseHausverwalter);
        entity.AnsprechpartnerIdHausverwalter = dto.AnsprechpartnerIdHausverwalter;
        entity.AdresseMieterKuerzel = Kuerzel(dto.AdresseMieter);
        entity.AnsprechpartnerIdMieter = dto.AnsprechpartnerIdMieter;
        entity.AdressePaechterKuerzel = Kuerzel(dto.AdressePaechter);
        entity.AnsprechpartnerIdPaechter = dto.AnsprechpartnerIdPaechter;
        entity.AdresseLeistungsempfaengerKuerzel = Kuerzel(dto.AdresseLeistungsempfaenger);
        entity.AnsprechpartnerIdLeistungsempfaenger = dto.AnsprechpartnerIdLeistungsempfaenger;
        entity.Qualifikation = dto.Qualifikation;
        entity.AnlagenStrasse = dto.AnlagenStrasse;
        entity.AnlagenPlz = dto.AnlagenPlz;
        entity.AnlagenStadt = dto.AnlagenStadt;
        entity.Geokoordinaten = dto.Geokoordinaten;
        entity.EmailAdresse = dto.EmailAdresse;
        entity.Parkmoeglichkeiten = dto.Parkmoeglichkeiten;
        entity.ZugangHaupteingang = dto.ZugangHaupteingang;
        entity.ZugangTechnikraeume = dto.ZugangTechnikraeume;
        entity.Schluesselnummer = dto.Schluesselnummer;
        entity.AntrittPrioritaetId = dto.AntrittPrioritaetId;
        entity.Zusatzartikel = dto.Zusatzartikel;
    }

    /// <summary>
    /// Example: a null address or AdrNrGes "  " gives null; "K100" is returned as it is, without
    /// trimming.
    /// </summary>
    private static string? Kuerzel(DtoAdresse? adresse) => string.IsNullOrWhiteSpace(adresse?.AdrNrGes) ? null : adresse.AdrNrGes;

    /// <summary>
    /// A blank number draws the next number of the given range; a given number is kept but trimmed,
    /// so " W7 " becomes "W7".
    /// </summary>
    private async Task<string> NeueNummerAsync(string? anlagenNr, VorgangsArt vorgangsArt)
        => string.IsNullOrWhiteSpace(anlagenNr) ? await _nummernkreisService.GetNextVorgangsNummerAsync(vorgangsArt) : anlagenNr.Trim();

    /// <summary>
    /// Inserts or updates an Einzelanlage and returns its number. A blank number creates a new
    /// installation under the next range number. A number that is found updates that entity. A
    /// number that is not found creates a new installation under that number, trimmed. The log call
    /// reads the number with ?. so it cannot throw before the null check.
    /// </summary>
    public async Task<string> SaveAnlageAsync(DtoAnlage wartungsanlage)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(SaveAnlageAsync), wartungsanlage?.AnlagenNr);
        ArgumentNullException.ThrowIfNull(wartungsanlage);
        await EnsureSchreibenAsync();

        var entity = string.IsNullOrWhiteSpace(wartungsanlage.AnlagenNr)
            ? null
            : await _ctx.WartungAnlagen.FirstOrDefaultAsync(a => a.AnlagenNr == wartungsanlage.AnlagenNr);
        var neu = entity == null;
        if (neu)
        {
            entity = new WartungAnlage { AnlagenNr = await NeueNummerAsync(wartungsanlage.AnlagenNr, VorgangsArt.Wartungsanlage) };
            _ctx.WartungAnlagen.Add(entity);
        }

        // entity is non-null in both branches by now, hence the ! operators.
        UebernimmAnlageBase(wartungsanlage, entity!, neu);
        UebernimmPhysicalAnlageBase(wartungsanlage, entity!);
        entity!.Brennstoffart = wartungsanlage.Brennstoffart;
        // A blank group key is stored as null, meaning no group. A given key is stored without the
        // existence check that MergeAnlageGruppenanlageAsync makes.
        entity.GruppenanlageNr = string.IsNullOrWhiteSpace(wartungsanlage.KeyGruppenanlage) ? null : wartungsanlage.KeyGruppenanlage;
        entity.NaechsterEinsatzInfos = wartungsanlage.NaechsterEinsatzInfos;
        entity.NaechsterEinsatzAusfuehrenBei = wartungsanlage.NaechsterEinsatzAusfuehrenBei;

        await _ctx.SaveChangesAsync();
        return entity.AnlagenNr;
    }

    /// <summary>
    /// Same insert-or-update rule as SaveAnlageAsync, for a Gruppenanlage and its own number range.
    /// The Rahmen key is set the way the group key of an Einzelanlage is.
    /// </summary>
    public async Task<string> SaveGruppenanlageAsync(DtoGruppenanlage gruppenanlage)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(SaveGruppenanlageAsync), gruppenanlage?.AnlagenNr);
        ArgumentNullException.ThrowIfNull(gruppenanlage);
        await EnsureSchreibenAsync();

        var entity = string.IsNullOrWhiteSpace(gruppenanlage.AnlagenNr)
            ? null
            : await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == gruppenanlage.AnlagenNr);
        var neu = entity == null;
        if (neu)
        {
            entity = new WartungGruppenanlage { AnlagenNr = await NeueNummerAsync(gruppenanlage.AnlagenNr, VorgangsArt.Wartungsgruppenanlage) };
            _ctx.WartungGruppenanlagen.Add(entity);
        }

        UebernimmAnlageBase(gruppenanlage, entity!, neu);
        UebernimmPhysicalAnlageBase(gruppenanlage, entity!);
        entity!.RahmenanlageNr = string.IsNullOrWhiteSpace(gruppenanlage.KeyRahmenanlage) ? null : gruppenanlage.KeyRahmenanlage;

        await _ctx.SaveChangesAsync();
        return entity.AnlagenNr;
    }

    /// <summary>
    /// Same insert-or-update rule for a Rahmenanlage; only the fields shared by all kinds are taken
    /// over.
    /// </summary>
    public async Task<string> SaveRahmenanlageAsync(DtoRahmenanlage rahmenanlage)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(SaveRahmenanlageAsync), rahmenanlage?.AnlagenNr);
        ArgumentNullException.ThrowIfNull(rahmenanlage);
        await EnsureSchreibenAsync();

        var entity = string.IsNullOrWhiteSpace(rahmenanlage.AnlagenNr)
            ? null
            : await _ctx.WartungRahmenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == rahmenanlage.AnlagenNr);
        var neu = entity == null;
        if (neu)
        {
            entity = new WartungRahmenanlage { AnlagenNr = await NeueNummerAsync(rahmenanlage.AnlagenNr, VorgangsArt.Wartungsrahmenanlage) };
            _ctx.WartungRahmenanlagen.Add(entity);
        }

        UebernimmAnlageBase(rahmenanlage, entity!, neu);

        await _ctx.SaveChangesAsync();
        return entity!.AnlagenNr;
    }

    /// <summary>Eine Anlage mit Verträgen wird nicht gelöscht; ihre Bilder und Sonderpreise gehen mit.</summary>
    private async Task EnsureOhneVertraegeAsync(string anlagenNr, Anlagenart art)
    {
        // Only contracts of this kind are checked. A single contract blocks the deletion with
        // AlvedorDataException before anything has been marked for removal.
        if (await _ctx.WartungVertraege.AnyAsync(v => v.AnlagenNummer == anlagenNr && v.Anlagenart == art))
        {
            throw new AlvedorDataException($"Die Anlage \"{anlagenNr}\" hat Verträge und kann nicht gelöscht werden.");
        }
    }

    /// <summary>
    /// Marks the special prices of the installation for deletion, plus its pictures for Einzel- and
    /// Gruppenanlagen; Rahmen have no picture table. Nothing is written until the caller's
    /// SaveChangesAsync.
    /// </summary>
    private async Task LoescheAnhaengeAsync(string anlagenNr, Anlagenart art)
    {
        _ctx.WartungSonderpreise.RemoveRange(await _ctx.WartungSonderpreise.Where(s => s.AnlagenNr == anlagenNr && s.Anlagenart == art).ToListAsync());
        if (art == Anlagenart.Anlage)
        {
            _ctx.WartungAnlagenBilder.RemoveRange(await _ctx.WartungAnlagenBilder.Where(b => b.KeyAnlage == anlagenNr).ToListAsync());
        }
        else if (art == Anlagenart.Gruppe)
        {
            _ctx.WartungGruppenanlagenBilder.RemoveRange(await _ctx.WartungGruppenanlagenBilder.Where(b => b.KeyAnlage == anlagenNr).ToListAsync());
        }
    }

    /// <summary>
    /// Deletes an Einzelanlage if it exists and has no contracts; an unknown number returns without
    /// error. The steps run as contract check, then prices and pictures, then the installation, and
    /// all are written in one SaveChangesAsync.
    /// </summary>
    public async Task DeleteAnlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(DeleteAnlageAsync), anlagenNr);
        await EnsureLoeschenAsync();

        var entity = await _ctx.WartungAnlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr);
        if (entity == null) return;

        await EnsureOhneVertraegeAsync(anlagenNr, Anlagenart.Anlage);
        await LoescheAnhaengeAsync(anlagenNr, Anlagenart.Anlage);
        _ctx.WartungAnlagen.Remove(entity);
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Works like DeleteAnlageAsync and also detaches every Einzelanlage of the group in the same
    /// save, so no installation keeps pointing at the deleted group.
    /// </summary>
    public async Task DeleteGruppenanlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(DeleteGruppenanlageAsync), anlagenNr);
        await EnsureLoeschenAsync();

        var entity = await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr);
        if (entity == null) return;

        await EnsureOhneVertraegeAsync(anlagenNr, Anlagenart.Gruppe);
        await LoescheAnhaengeAsync(anlagenNr, Anlagenart.Gruppe);
        // die Anlagen der Gruppe bleiben, ohne Gruppe
        foreach (var anlage in await _ctx.WartungAnlagen.Where(a => a.GruppenanlageNr == anlagenNr).ToListAsync())
        {
            anlage.GruppenanlageNr = null;
        }
        _ctx.WartungGruppenanlagen.Remove(entity);
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Works like DeleteAnlageAsync and also detaches every group of the Rahmen in the same save.
    /// The Einzelanlagen of those groups keep their group.
    /// </summary>
    public async Task DeleteRahmenanlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(DeleteRahmenanlageAsync), anlagenNr);
        await EnsureLoeschenAsync();

        var entity = await _ctx.WartungRahmenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr);
        if (entity == null) return;

        await EnsureOhneVertraegeAsync(anlagenNr, Anlagenart.Rahmen);
        await LoescheAnhaengeAsync(anlagenNr, Anlagenart.Rahmen);
        // die Gruppen des Rahmens bleiben, ohne Rahmen
        foreach (var gruppe in await _ctx.WartungGruppenanlagen.Where(g => g.RahmenanlageNr == anlagenNr).ToListAsync())
        {
            gruppe.RahmenanlageNr = null;
        }
        _ctx.WartungRahmenanlagen.Remove(entity);
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Sets Monteur and Abteilungsnummer on many installations of mixed kinds at once, writing each
    /// value only when it is given. Example: with Monteur 7 and Abteilungsnummer null, every found
    /// installation gets Monteur 7 and keeps its department. The change stamps are set on every
    /// found installation even when parameter is null. Unknown numbers are skipped.
    /// </summary>
    public async Task SaveAnlagenPropertiesAsync(IList<DtoAnlageInfo> anlagenInfo, DtoAnlageParameter parameter)
    {
        _logger.LogTrace("{Method} ({anlagenInfo}, {parameter})", nameof(SaveAnlagenPropertiesAsync), anlagenInfo, parameter);
        await EnsureSchreibenAsync();

        var anlagen = anlagenInfo.GetAnlagen(Anlagenart.Anlage);
        var gruppen = anlagenInfo.GetAnlagen(Anlagenart.Gruppe);
        var rahmen = anlagenInfo.GetAnlagen(Anlagenart.Rahmen);

        // All three kinds go into one list of AnlageBase, so the loop treats them alike through
        // their shared fields.
        var entities = new List<AnlageBase>();
        entities.AddRange(await _ctx.WartungAnlagen.Where(a => anlagen.Contains(a.AnlagenNr)).ToListAsync());
        entities.AddRange(await _ctx.WartungGruppenanlagen.Where(a => gruppen.Contains(a.AnlagenNr)).ToListAsync());
        entities.AddRange(await _ctx.WartungRahmenanlagen.Where(a => rahmen.Contains(a.AnlagenNr)).ToListAsync());

        foreach (var entity in entities)
        {
            // nur die übergebenen Werte werden gesetzt
            if (parameter?.Monteur != null) entity.Monteur = parameter.Monteur.Value;
            if (parameter?.Abteilungsnummer != null) entity.Abteilungsnummer = parameter.Abteilungsnummer.Value;
            entity.GeaendertDatum = DateTime.Now;
            entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
        }

        await _ctx.SaveChangesAsync();
    }

    #endregion

    #region Sonderpreise

    /// <summary>
    /// Returns the special prices of the given installations, projected in SQL and sorted by
    /// number, then article number. Number and kind are matched together, so an Einzelanlage and a
    /// Gruppe with the same number each get only their own prices.
    /// </summary>
    public async Task<IEnumerable<DtoSonderpreis>> LoadSonderPreiseAsync(IList<DtoAnlageInfo> anlagen)
    {
        _logger.LogTrace("{Method} ({anlagen})", nameof(LoadSonderPreiseAsync), anlagen);
        await EnsureLesenAsync();

        var einzel = anlagen.GetAnlagen(Anlagenart.Anlage);
        var gruppen = anlagen.GetAnlagen(Anlagenart.Gruppe);
        var rahmen = anlagen.GetAnlagen(Anlagenart.Rahmen);

        return await _ctx.WartungSonderpreise
            .Where(s => (s.Anlagenart == Anlagenart.Anlage && einzel.Contains(s.AnlagenNr!))
                     || (s.Anlagenart == Anlagenart.Gruppe && gruppen.Contains(s.AnlagenNr!))
                     || (s.Anlagenart == Anlagenart.Rahmen && rahmen.Contains(s.AnlagenNr!)))
            .OrderBy(s => s.AnlagenNr).ThenBy(s => s.Artikelnummer)
            .Select(s => new DtoSonderpreis
            {
                Id = s.Id,
                AnlagenNr = s.AnlagenNr,
                Anlagenart = s.Anlagenart,
                Artikelnummer = s.Artikelnummer,
                Katalog = s.Katalog,
                Kurztext1 = s.Kurztext1,
                Kurztext2 = s.Kurztext2,
                Mengeneinheit = s.Mengeneinheit,
                Bruttopreis = s.Bruttopreis,
                Sonderpreis = s.Sonderpreis,
                GueltigBis = s.GueltigBis,
            })
            .ToListAsync();
    }

    /// <summary>Die Sonderpreise der Anlage sind danach genau die übergebenen (Id 0: neu; fehlende werden gelöscht).</summary>
    public async Task SaveSonderPreiseAsync(Anlagenart anlagenart, string anlagenNr, IEnumerable<DtoSonderpreis> sonderpreise)
    {
        _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(SaveSonderPreiseAsync), anlagenart, anlagenNr);
        await EnsureSchreibenAsync();

        // A null list counts as empty, so every stored price of the installation is then removed.
        var liste = (sonderpreise ?? Enumerable.Empty<DtoSonderpreis>()).ToList();
        var vorhandene = await _ctx.WartungSonderpreise.Where(s => s.AnlagenNr == anlagenNr && s.Anlagenart == anlagenart).ToListAsync();

        // Stored prices whose Id appears in no incoming entry are marked for removal. Example:
        // stored 4 and 5, incoming Ids 5 and 0: price 4 goes, 5 is updated below, and the entry
        // with 0 becomes a new price.
        _ctx.WartungSonderpreise.RemoveRange(vorhandene.Where(v => liste.All(s => s.Id != v.Id)));

        foreach (var dto in liste)
        {
            // An entry with Id 0, or with an Id that is not among this installation's stored
            // prices, leads to a new entity. The DTO's Id is never copied onto it.
            var entity = vorhandene.FirstOrDefault(v => v.Id == dto.Id && dto.Id != 0);
            if (entity == null)
            {
                // The entity class follows the kind. An unsupported kind throws here, and since
                // SaveChangesAsync is not reached, the removals marked above are not written
                // either.
                entity = anlagenart switch
                {
                    Anlagenart.Anlage => new WartungSonderpreiseWartungAnlage(),
                    Anlagenart.Gruppe => new WartungSonderpreiseGruppenanlage(),
                    Anlagenart.Rahmen => new WartungSonderpreiseRahmenanlage(),
                    _ => throw new AlvedorDataException($"Sonderpreise gibt es nicht zur Anlagenart {anlagenart}.")
                };
                entity.AnlagenNr = anlagenNr;
                entity.Anlagenart = anlagenart;
                _ctx.WartungSonderpreise.Add(entity);
            }

            // All price fields are overwritten, for new and existing entries alike.
            entity.Artikelnummer = dto.Artikelnummer;
            entity.Katalog = dto.Katalog;
            entity.Kurztext1 = dto.Kurztext1;
            entity.Kurztext2 = dto.Kurztext2;
            entity.Mengeneinheit = dto.Mengeneinheit;
            entity.Bruttopreis = dto.Bruttopreis;
            entity.Sonderpreis = dto.Sonderpreis;
            entity.GueltigBis = dto.GueltigBis;
        }

        await _ctx.SaveChangesAsync();
    }

    #endregion

    #region Zuordnungen und Struktur

    /// <summary>
    /// Puts an Einzelanlage into a Gruppenanlage, replacing any previous group. The group is
    /// checked first, then the installation, and either one missing throws AlvedorDataException.
    /// </summary>
    public async Task MergeAnlageGruppenanlageAsync(string anlagenNr, string gruppenanlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {gruppenanlagenNr})", nameof(MergeAnlageGruppenanlageAsync), anlagenNr, gruppenanlagenNr);
        await EnsureSchreibenAsync();

        if (!await _ctx.WartungGruppenanlagen.AnyAsync(g => g.AnlagenNr == gruppenanlagenNr))
            throw new AlvedorDataException($"Die Gruppenanlage \"{gruppenanlagenNr}\" existiert nicht.");

        var anlage = await _ctx.WartungAnlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr)
                     ?? throw new AlvedorDataException($"Die Wartungsanlage \"{anlagenNr}\" existiert nicht.");
        anlage.GruppenanlageNr = gruppenanlagenNr;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Removes the installation from its group. An installation without a group stays so; an
    /// unknown number throws.
    /// </summary>
    public async Task SeparateAnlageGruppenanlageAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(SeparateAnlageGruppenanlageAsync), anlagenNr);
        await EnsureSchreibenAsync();

        var anlage = await _ctx.WartungAnlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr)
                     ?? throw new AlvedorDataException($"Die Wartungsanlage \"{anlagenNr}\" existiert nicht.");
        anlage.GruppenanlageNr = null;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Puts a Gruppenanlage under a Rahmenanlage, replacing any previous Rahmen. The Rahmen is
    /// checked first, then the group.
    /// </summary>
    public async Task MergeGruppeRahmenanlage(string gruppenanlagenNr, string rahmenanlagenNr)
    {
        _logger.LogTrace("{Method} ({gruppenanlagenNr}, {rahmenanlagenNr})", nameof(MergeGruppeRahmenanlage), gruppenanlagenNr, rahmenanlagenNr);
        await EnsureSchreibenAsync();

        if (!await _ctx.WartungRahmenanlagen.AnyAsync(r => r.AnlagenNr == rahmenanlagenNr))
            throw new AlvedorDataException($"Die Rahmenanlage \"{rahmenanlagenNr}\" existiert nicht.");

        var gruppe = await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(g => g.AnlagenNr == gruppenanlagenNr)
                     ?? throw new AlvedorDataException($"Die Gruppenanlage \"{gruppenanlagenNr}\" existiert nicht.");
        gruppe.RahmenanlageNr = rahmenanlagenNr;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Removes the group from its Rahmen; an unknown group number throws.
    /// </summary>
    public async Task SeparateGruppeRahmenanlage(string gruppenanlagenNr)
    {
        _logger.LogTrace("{Method} ({gruppenanlagenNr})", nameof(SeparateGruppeRahmenanlage), gruppenanlagenNr);
        await EnsureSchreibenAsync();

        var gruppe = await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(g => g.AnlagenNr == gruppenanlagenNr)
                     ?? throw new AlvedorDataException($"Die Gruppenanlage \"{gruppenanlagenNr}\" existiert nicht.");
        gruppe.RahmenanlageNr = null;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Links a project to an Einzelanlage by setting the project's AnlagenNr, so a project points
    /// to at most one installation and relinking moves it. Installation and project must both
    /// exist.
    /// </summary>
    public async Task MergeAnlageProjektAsync(string anlagenNr, string projektNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {projektNr})", nameof(MergeAnlageProjektAsync), anlagenNr, projektNr);
        await EnsureSchreibenAsync();

        if (!await _ctx.WartungAnlagen.AnyAsync(a => a.AnlagenNr == anlagenNr))
            throw new AlvedorDataException($"Die Wartungsanlage \"{anlagenNr}\" existiert nicht.");

        var projekt = await _ctx.Projekt.FirstOrDefaultAsync(p => p.ProjNr == projektNr)
                      ?? throw new AlvedorDataException($"Das Projekt \"{projektNr}\" existiert nicht.");
        projekt.AnlagenNr = anlagenNr;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Unlinks only when the project is currently linked to this installation; otherwise nothing
    /// happens and no error is raised.
    /// </summary>
    public async Task SeparateAnlageProjektAsync(string anlagenNr, string projektNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {projektNr})", nameof(SeparateAnlageProjektAsync), anlagenNr, projektNr);
        await EnsureSchreibenAsync();

        var projekt = await _ctx.Projekt.FirstOrDefaultAsync(p => p.ProjNr == projektNr && p.AnlagenNr == anlagenNr);
        if (projekt == null) return;

        projekt.AnlagenNr = null;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>Rahmenanlagen (alle oder die eine) mit ihren Gruppenanlagen und deren Einzelanlagen.</summary>
    public async Task<DtoAnlagenStrukturVerzeichnis> LoadAnlagenstrukturVerzeichnisAsync(string rahmenAnlagenNr = "")
    {
        _logger.LogTrace("{Method} ({rahmenAnlagenNr})", nameof(LoadAnlagenstrukturVerzeichnisAsync), rahmenAnlagenNr);
        await EnsureLesenAsync();

        var rahmenQuery = _ctx.WartungRahmenanlagen.AsQueryable();
        // A null or empty number loads every Rahmenanlage; a given number restricts the tree to
        // that one, and an unknown number gives an empty list.
        if (!string.IsNullOrEmpty(rahmenAnlagenNr))
        {
            rahmenQuery = rahmenQuery.Where(r => r.AnlagenNr == rahmenAnlagenNr);
        }

        var rahmen = await rahmenQuery.OrderBy(r => r.AnlagenNr).Select(r => new { r.AnlagenNr, r.Bezeichnung }).ToListAsync();
        var rahmenNummern = rahmen.Select(r => r.AnlagenNr).ToList();
        // Only groups under one of the loaded Rahmen are read, so groups without a Rahmen never
        // appear in this tree.
        var gruppen = await _ctx.WartungGruppenanlagen.Where(g => g.RahmenanlageNr != null && rahmenNummern.Contains(g.RahmenanlageNr))
            .OrderBy(g => g.AnlagenNr).Select(g => new { g.AnlagenNr, g.Bezeichnung, g.RahmenanlageNr }).ToListAsync();

        return new DtoAnlagenStrukturVerzeichnis
        {
            Rahmenanlagen = await BaueRahmenAsync(rahmen.Select(r => (r.AnlagenNr, r.Bezeichnung)), gruppen.Select(g => (g.AnlagenNr, g.Bezeichnung, g.RahmenanlageNr)))
        };
    }

    /// <summary>
    /// Builds the three-level tree from Rahmen and groups that are already loaded. It reads the
    /// Einzelanlagen of those groups in one query, then nests everything in memory by matching
    /// RahmenanlageNr and GruppenanlageNr. When nurAnlagen is given, only Einzelanlagen whose
    /// number is in it stay, while groups and Rahmen are kept even if they end up empty.
    /// </summary>
    private async Task<List<DtoAnlagenStrukturRahmen>> BaueRahmenAsync(IEnumerable<(string? AnlagenNr, string? Bezeichnung)> rahmen,
        IEnumerable<(string AnlagenNr, string? Bezeichnung, string? RahmenanlageNr)> gruppen, IList<string>? nurAnlagen = null)
    {
        // The groups are materialized once because they are enumerated again for every Rahmen.
        var gruppenListe = gruppen.ToList();
        var gruppenNummern = gruppenListe.Select(g => g.AnlagenNr).ToList();
        var anlagen = await _ctx.WartungAnlagen.Where(a => a.GruppenanlageNr != null && gruppenNummern.Contains(a.GruppenanlageNr))
            .OrderBy(a => a.AnlagenNr).Select(a => new { a.AnlagenNr, a.Bezeichnung, a.GruppenanlageNr }).ToListAsync();
        if (nurAnlagen != null)
        {
            anlagen = anlagen.Where(a => nurAnlagen.Contains(a.AnlagenNr)).ToList();
        }

        // Matching uses ==, so a Rahmen with a null number collects the groups whose
        // RahmenanlageNr is null. The second overload relies on this to hang a group without a
        // Rahmen under a Rahmen without a number.
        return rahmen.Select(r => new DtoAnlagenStrukturRahmen
        {
            AnlagenNr = r.AnlagenNr,
            Bezeichnung = r.Bezeichnung,
            Gruppenanlagen = gruppenListe.Where(g => g.RahmenanlageNr == r.AnlagenNr).Select(g => new DtoAnlagenStrukturGruppe
            {
                AnlagenNr = g.AnlagenNr,
                Bezeichnung = g.Bezeichnung,
                Wartungsanlagen = anlagen.Where(a => a.GruppenanlageNr == g.AnlagenNr)
                    .Select(a => new DtoAnlagenStrukturBase { AnlagenNr = a.AnlagenNr, Bezeichnung = a.Bezeichnung }).ToList()
            }).ToList()
        }).ToList();
    }

    /// <summary>
    /// Das Strukturverzeichnis zur Anlage: ihre Rahmenanlage. Hat sie keine, steht die Gruppe (bzw. die Einzelanlage in einer Gruppe ohne Nummer)
    /// unter einem Rahmen ohne Nummer.
    /// </summary>
    public async Task<DtoAnlagenStrukturVerzeichnis> LoadAnlagenstrukturVerzeichnisAsync(Anlagenart anlagenart, string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(LoadAnlagenstrukturVerzeichnisAsync), anlagenart, anlagenNr);
        await EnsureLesenAsync();

        string? gruppenNr = null;
        string? rahmenNr = null;
        // The switch reduces every kind to the Rahmen to load. Example: Einzelanlage A1 in group
        // G1 under Rahmen R1 leads through gruppenNr G1 to rahmenNr R1, and the result is the full
        // tree of R1 including its other groups. Unknown kinds return an empty directory.
        switch (anlagenart)
        {
            case Anlagenart.Rahmen:
                rahmenNr = anlagenNr;
                break;
            case Anlagenart.Gruppe:
                gruppenNr = anlagenNr;
                break;
            case Anlagenart.Anlage:
                gruppenNr = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr).Select(a => a.GruppenanlageNr).FirstOrDefaultAsync();
                // A null group means either an installation without a group or an unknown number,
                // because the lookup yields null for both. The first case gets a tree with one
                // Rahmen and one group, both without number and label, holding only this
                // installation; an unknown number gives an empty list.
                if (gruppenNr == null)
                {
                    var anlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr).Select(a => new DtoAnlagenStrukturBase { AnlagenNr = a.AnlagenNr, Bezeichnung = a.Bezeichnung }).FirstOrDefaultAsync();
                    return new DtoAnlagenStrukturVerzeichnis
                    {
                        Rahmenanlagen = anlage == null
                            ? new List<DtoAnlagenStrukturRahmen>()
                            : new List<DtoAnlagenStrukturRahmen> { new() { Gruppenanlagen = new List<DtoAnlagenStrukturGruppe> { new() { Wartungsanlagen = new List<DtoAnlagenStrukturBase> { anlage } } } } }
                    };
                }
                break;
            default:
                return new DtoAnlagenStrukturVerzeichnis();
        }

        // A group's Rahmen is looked up next. A group without a Rahmen is built under a Rahmen
        // with a null number through BaueRahmenAsync, so its Einzelanlagen are included; an
        // unknown group gives an empty directory.
        if (rahmenNr == null && gruppenNr != null)
        {
            rahmenNr = await _ctx.WartungGruppenanlagen.Where(g => g.AnlagenNr == gruppenNr).Select(g => g.RahmenanlageNr).FirstOrDefaultAsync();
            if (rahmenNr == null)
            {
                var gruppe = await _ctx.WartungGruppenanlagen.Where(g => g.AnlagenNr == gruppenNr).Select(g => new { g.AnlagenNr, g.Bezeichnung }).FirstOrDefaultAsync();
                if (gruppe == null) return new DtoAnlagenStrukturVerzeichnis();
                return new DtoAnlagenStrukturVerzeichnis
                {
                    Rahmenanlagen = await BaueRahmenAsync(new[] { ((string?)null, (string?)null) }, new[] { (gruppe.AnlagenNr, gruppe.Bezeichnung, (string?)null) })
                };
            }
        }

        // The first overload loads the whole Rahmen from here. A null or empty Rahmen number, or a
        // null group number, reaches it as the empty string and so loads every Rahmen.
        return await LoadAnlagenstrukturVerzeichnisAsync(rahmenNr ?? string.Empty);
    }

    #endregion

    #region Druck

    /// <summary>Die Angaben der Anlagen für den Druck der Anlagenlistung; Geräte, Termine (Intervalle), Messdaten, Aufträge und Verträge nach dem Filter.</summary>
    public async Task<IEnumerable<DtoAnlageListungDruckInfos>> LoadAnlagenDruckInfosAsync(DtoAnlageListungFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadAnlagenDruckInfosAsync), filter);
        ArgumentNullException.ThrowIfNull(filter);
        await EnsureLesenAsync();

        // One mapper serves all parts of the print data: addresses, contact persons, devices,
        // intervals, orders and measurements.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAdresse<DtoAdresseKomplett>();
            cfg.CreateMap<AdrAnsprechpartner, DtoAnsprechpartner>();
            cfg.MapWartungGeraete();
            cfg.MapWartungIntervalle();
            cfg.MapWartungAuftraege();
            cfg.CreateMap<WartungMessdaten, DtoMessdaten>();
        }).CreateMapper();

        var ergebnis = new List<DtoAnlageListungDruckInfos>();
        // Installations are handled one at a time in the order of filter.Anlagen, each with its
        // own queries. A null list gives an empty result, and an entry whose installation is not
        // found is skipped.
        foreach (var info in filter.Anlagen ?? new List<DtoAnlageInfo>())
        {
            // Abteilung is included so that its Bezeichnung can be printed without another query.
            AnlageBase? anlage = info.Anlagenart switch
            {
                Anlagenart.Anlage => await _ctx.WartungAnlagen.Include(a => a.Abteilung).FirstOrDefaultAsync(a => a.AnlagenNr == info.Anlagennummer),
                Anlagenart.Gruppe => await _ctx.WartungGruppenanlagen.Include(a => a.Abteilung).FirstOrDefaultAsync(a => a.AnlagenNr == info.Anlagennummer),
                Anlagenart.Rahmen => await _ctx.WartungRahmenanlagen.Include(a => a.Abteilung).FirstOrDefaultAsync(a => a.AnlagenNr == info.Anlagennummer),
                _ => null
            };
            if (anlage == null) continue;

            var druck = new DtoAnlageListungDruckInfos
            {
                Anlagenummer = anlage.AnlagenNr,
                Anlageart = info.Anlagenart,
                AnlagenBemerkung = anlage.Bemerkung,
                AnlagenBezeichnung = anlage.Bezeichnung,
                AnlagenInfoText = anlage.InfoText,
                AnlagenSelekt = anlage.Selekt,
                AnlagenMonteur = anlage.Monteur,
                AnlagenAbteilung = anlage.Abteilung?.Bezeichnung,
                AnlageBenutzerfeld1 = anlage.Benutzerfeld1, AnlageBenutzerfeld2 = anlage.Benutzerfeld2, AnlageBenutzerfeld3 = anlage.Benutzerfeld3,
                AnlageBenutzerfeld4 = anlage.Benutzerfeld4, AnlageBenutzerfeld5 = anlage.Benutzerfeld5, AnlageBenutzerfeld6 = anlage.Benutzerfeld6,
                AnlageBenutzerfeld7 = anlage.Benutzerfeld7, AnlageBenutzerfeld8 = anlage.Benutzerfeld8, AnlageBenutzerfeld9 = anlage.Benutzerfeld9,
                AnlageBenutzerfeld10 = anlage.Benutzerfeld10, AnlageBenutzerfeld11 = anlage.Benutzerfeld11, AnlageBenutzerfeld12 = anlage.Benutzerfeld12,
                AnlageBenutzerfeld13 = anlage.Benutzerfeld13, AnlageBenutzerfeld14 = anlage.Benutzerfeld14, AnlageBenutzerfeld15 = anlage.Benutzerfeld15,
                AnlageBenutzerfeld16 = anlage.Benutzerfeld16, AnlageBenutzerfeld17 = anlage.Benutzerfeld17, AnlageBenutzerfeld18 = anlage.Benutzerfeld18,
                AnlageBenutzerfeld19 = anlage.Benutzerfeld19, AnlageBenutzerfeld20 = anlage.Benutzerfeld20,
                AdresseEigentuemerKuerzel = anlage.AdresseEigentuemerKuerzel,
                AdresseRechnungKuerzel = anlage.AdresseRechnungKuerzel,
                AnsprechpartnerIdEigentuemer = anlage.AnsprechpartnerIdEigentuemer,
                AnsprechpartnerIdRechnung = anlage.AnsprechpartnerIdRechnung,
            };

            // The fields of PhysicalAnlageBase are copied only when the loaded entity is one.
            if (anlage is PhysicalAnlageBase physisch)
            {
                druck.AnlagenOrtBeschreibung = physisch.AnlagenOrt;
                druck.AdresseAnlageKuerzel = physisch.AdresseAnlageKuerzel;
                druck.AdresseHausmeisterKuerzel = physisch.AdresseHausmeisterKuerzel;
                druck.AdresseHausverwalterKuerzel = physisch.AdresseHausverwalterKuerzel;
                druck.AdresseMieterKuerzel = physisch.AdresseMieterKuerzel;
                druck.AdressePaechterKuerzel = physisch.AdressePaechterKuerzel;
                druck.AnsprechpartnerIdAnlage = physisch.AnsprechpartnerIdAnlage;
                druck.AnsprechpartnerIdHausmeister = physisch.AnsprechpartnerIdHausmeister;
                druck.AnsprechpartnerIdHausverwalter = physisch.AnsprechpartnerIdHausverwalter;
                druck.AnsprechpartnerIdMieter = physisch.AnsprechpartnerIdMieter;
                druck.AnsprechpartnerIdPaechter = physisch.AnsprechpartnerIdPaechter;
            }

            if (anlage is WartungAnlage einzel)
            {
                druck.AnlagenBrennstoffart = einzel.Brennstoffart;
            }

            // Addresses and contact persons are resolved only after all short codes and Ids have
            // been copied, because PatchAdressenAsync reads them from the print DTO.
            await PatchAdressenAsync(druck, mapper);

            // Devices are printed for Einzelanlagen only. They are limited to levels of this
            // installation, then filtered further by the filter's print-marker and level options.
            if (filter.DruckeGeraetedaten && info.Anlagenart == Anlagenart.Anlage)
            {
                var geraete = await _ctx.WartungGeraete.Include(g => g.Ebene)
                    .Where(g => g.Ebene.AnlagenNummer == anlage.AnlagenNr)
                    .WhereMitDruckMerker(filter.DruckeGeraetedatenMitDruckmerker)
                    .WhereEbene(filter.EbeneIdGeraete)
                    .ToListAsync();
                druck.Geraete = mapper.Map<List<DtoGeraet>>(geraete);
            }

            if (filter.DruckeTermine)
            {
                // Intervals are sorted by next due date, earliest first.
                var intervalle = await _ctx.WartungIntervalle.Where(i => i.AnlagenNummer == anlage.AnlagenNr).OrderBy(i => i.NaechsteWartungFaelligAm).ToListAsync();
                druck.Intervalle = mapper.Map<List<DtoIntervall>>(intervalle);
            }

            if (filter.DruckeMessdaten)
            {
                // Measurements are sorted by date, newest first.
                var messdaten = await _ctx.WartungMessdaten.Where(m => m.AnlagenNummer == anlage.AnlagenNr).OrderByDescending(m => m.Datum).ToListAsync();
                druck.Messdaten = mapper.Map<List<DtoMessdaten>>(messdaten);
            }

            if (filter.DruckeAuftraege)
            {
                // Orders are matched by both number and kind and sorted by ProjAnlage in
                // descending order.
                var auftraege = await _ctx.RegieWartung.Where(r => r.Anlagennummer == anlage.AnlagenNr && r.Anlagenart == info.Anlagenart).OrderByDescending(r => r.ProjAnlage).ToListAsync();
                druck.Auftraege = mapper.Map<List<DtoAuftrag>>(auftraege);
            }

            if (filter.DruckeVertraege && info.Anlagenart == Anlagenart.Anlage)
            {
                // Contracts are printed for Einzelanlagen only, read as the Anlage-type contracts
                // through OfType.
                var vertraege = await _ctx.WartungVertraege.OfType<WartungVertraegeAnlage>().Where(v => v.AnlagenNummer == anlage.AnlagenNr).ToListAsync();
                druck.Vertraege = mapper.Map<List<DtoVertrag>>(vertraege);
            }

            ergebnis.Add(druck);
        }

        return ergebnis;
    }

    /// <summary>
    /// Resolves the seven address short codes and seven contact Ids of the print DTO with at most
    /// two queries instead of one per role. Duplicates are merged first, so an owner that is also
    /// the invoice address is loaded once and assigned to both roles.
    /// </summary>
    private async Task PatchAdressenAsync(DtoAnlageListungDruckInfos druck, IMapper mapper)
    {
        var kuerzel = new[]
        {
            druck.AdresseAnlageKuerzel, druck.AdresseEigentuemerKuerzel, druck.AdresseHausmeisterKuerzel, druck.AdresseHausverwalterKuerzel,
            druck.AdresseMieterKuerzel, druck.AdressePaechterKuerzel, druck.AdresseRechnungKuerzel
        }.Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList();
        var ansprechpartnerIds = new[]
        {
            druck.AnsprechpartnerIdAnlage, druck.AnsprechpartnerIdEigentuemer, druck.AnsprechpartnerIdHausmeister, druck.AnsprechpartnerIdHausverwalter,
            druck.AnsprechpartnerIdMieter, druck.AnsprechpartnerIdPaechter, druck.AnsprechpartnerIdRechnung
        }.Where(i => i.HasValue).Select(i => i!.Value).Distinct().ToList();

        // An empty code list skips the query entirely; the same holds for the Ids below.
        var adressen = kuerzel.Count == 0
            ? new List<DtoAdresseKomplett>()
            : mapper.Map<List<DtoAdresseKomplett>>(await _ctx.AdrAdressen.Include(a => a.Ort).Where(a => kuerzel.Contains(a.AdrNrGes)).ToListAsync());
        var ansprechpartner = ansprechpartnerIds.Count == 0
            ? new List<DtoAnsprechpartner>()
            : mapper.Map<List<DtoAnsprechpartner>>(await _ctx.AdrAnsprechpartner.Where(a => ansprechpartnerIds.Contains(a.AnsprechpartnerId)).ToListAsync());

        // Local lookups over the loaded lists. A code or Id with no match, or none at all, yields
        // null; the ! only silences the nullable warning, so the property is then set to null.
        DtoAdresseKomplett? Adresse(string? k) => string.IsNullOrEmpty(k) ? null : adressen.FirstOrDefault(a => a.AdrNrGes == k);
        DtoAnsprechpartner? Ansprechpartner(long? id) => id.HasValue ? ansprechpartner.FirstOrDefault(a => a.AnsprechpartnerId == id.Value) : null;

        druck.AdresseAnlage = Adresse(druck.AdresseAnlageKuerzel)!;
        druck.AdresseEigentuemer = Adresse(druck.AdresseEigentuemerKuerzel)!;
        druck.AdresseHausmeister = Adresse(druck.AdresseHausmeisterKuerzel)!;
        druck.AdresseHausverwalter = Adresse(druck.AdresseHausverwalterKuerzel)!;
        druck.AdresseMieter = Adresse(druck.AdresseMieterKuerzel)!;
        druck.AdressePaechter = Adresse(druck.AdressePaechterKuerzel)!;
        druck.AdresseRechnung = Adresse(druck.AdresseRechnungKuerzel)!;
        druck.AnsprechpartnerAnlage = Ansprechpartner(druck.AnsprechpartnerIdAnlage)!;
        druck.AnsprechpartnerEigentuemer = Ansprechpartner(druck.AnsprechpartnerIdEigentuemer)!;
        druck.AnsprechpartnerHausmeister = Ansprechpartner(druck.AnsprechpartnerIdHausmeister)!;
        druck.AnsprechpartnerHausverwalter = Ansprechpartner(druck.AnsprechpartnerIdHausverwalter)!;
        druck.AnsprechpartnerMieter = Ansprechpartner(druck.AnsprechpartnerIdMieter)!;
        druck.AnsprechpartnerPaechter = Ansprechpartner(druck.AnsprechpartnerIdPaechter)!;
        druck.AnsprechpartnerRechnung = Ansprechpartner(druck.AnsprechpartnerIdRechnung)!;
    }

    #endregion
}
