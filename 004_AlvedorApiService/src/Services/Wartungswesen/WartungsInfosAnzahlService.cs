/*
 * Computes counts and short summaries for the maintenance area: per-system counts of related
 * records, three dashboard figures (overdue, agreed and disruption work), and the system lists
 * behind those figures. For one system number and Anlagenart, the
 * Wartungsanlage/Gruppenanlage/Rahmenanlage hierarchy is resolved first and the subordinate
 * maintenance systems are collected. Each GetInfosAnzahl helper then queries the context for one
 * kind of record and wraps the count in a DtoAnlagenZusatzInfosAnzahl. Dashboard figures come
 * mostly from the interval and order services; this class adds the oldest-date arithmetic and a
 * distinct system count. Each of the three public Load methods checks read access on
 * Recht.WartungHauptmenue before it queries anything.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Enums.Wartungswesen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungsInfosAnzahlService : IWartungInfosAnzahlService
{
    /// <summary>
    /// Labels placed in ZusatzInfo for the addresses, contracts, rooms, devices and measurement
    /// entries. The other count entries use string.Empty, and the intervals entry uses a due-month
    /// text.
    /// </summary>
    private const string ZusatzInfoBauteile = "Bauteile";
    private const string ZusatzInfoRaeume = "Räume";
    private const string ZusatzInfoAdressen = "Adressen";
    private const string ZusatzInfoVertraege = "Verträge";
    private const string ZusatzInfoMessdaten = "Messdaten";

    private readonly ILogger<WartungsInfosAnzahlService> _logger;
    /// <summary>
    /// Every count and hierarchy lookup in this class queries this context directly. The dashboard
    /// figures are delegated mostly to the interval and order services below.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;
    private readonly IWartungIntervallService _wartungIntervallService;
    private readonly IWartungAuftragService _wartungAuftragService;

    public WartungsInfosAnzahlService(ILogger<WartungsInfosAnzahlService> logger,
        IAlvedorContext ctx,
        IWartungIntervallService wartungIntervallService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService,
        IWartungAuftragService wartungAuftragService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
        _wartungIntervallService = wartungIntervallService;
        _wartungAuftragService = wartungAuftragService;
    }

    /// <summary>
    /// Returns the count entries in a fixed order: Sonderpreise, Projekte, Adressen, Verträge,
    /// Aufträge, Wartungen. Raum, Gerät and Messdaten entries follow only for a Wartungsanlage, so
    /// a caller gets six or nine entries depending on art.
    /// </summary>
    public async Task<IEnumerable<DtoAnlagenZusatzInfosAnzahl>> LoadAnlagenInfosAnzahlAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart art)
    {
        _logger.LogTrace("{Method}({anlagenNr}, {art})", nameof(LoadAnlagenInfosAnzahlAsync), anlagenNr, art);
        // The access check runs before any query, so a caller without read rights gets no partial
        // counts.
        await _rechtService.EnsureZugriffAsync(Recht.WartungHauptmenue, RechtLevel.Lesen);

        (string? wartungsanlage, string? gruppenanlage, string? rahmenanlage) = await GetAnlagenHierarchieAsync(anlagenNr, art);

        // Only the subordinate Wartungsanlagen are used here; the group list is discarded. For a
        // Wartungsanlage this list is empty, so Projekte and Intervalle then cover just the system
        // itself.
        var (untergeordneteWartungsanlagen, _) = await GetUntergeordneteAnlagenAsync(anlagenNr, art);

        var infos = new List<DtoAnlagenZusatzInfosAnzahl>();

        infos.Add(await GetInfosAnzahlSonderpreiseAsync(wartungsanlage, gruppenanlage, rahmenanlage));
        infos.Add(await GetInfosAnzahlProjekteAsync(untergeordneteWartungsanlagen, wartungsanlage));
        infos.Add(await GetInfosAnzahlAdressenAsync(anlagenNr, art));
        infos.Add(await GetInfosAnzahlVertraegeAsync(anlagenNr, art));
        // The resolved group number is only read in the Wartungsanlage branch of the order count.
        // The Rahmenanlage and Gruppenanlage branches ignore it.
        infos.Add(await GetInfosAnzahlAuftraegeAsync(anlagenNr, art, gruppenanlage!));
        infos.Add(await GetInfosAnzahlIntervalleAsync(untergeordneteWartungsanlagen, wartungsanlage));

        // Rooms, devices and measurement data are counted only for a single maintenance system;
        // group and frame systems return after the six common entries.
        if(art != Model.Values.Wartungswesen.Anlagenart.Wartungsanlage)
            return infos;

        infos.Add(await GetInfosAnzahlRaumInfosAsync(anlagenNr));
        infos.Add(await GetInfosAnzahlGeraetedatenAsync(anlagenNr));
        infos.Add(await GetInfosAnzahlMessdatenAsync(anlagenNr));

        return infos;
    }

    /// <summary>
    /// Counts special prices attached to any level of the resolved hierarchy. A row matches only if
    /// both its number and its Anlagenart fit the same level, so a group price is not picked up by
    /// a Wartungsanlage with an equal number.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlSonderpreiseAsync(string? wartungsanlage, string? gruppenanlage, string? rahmenanlage)
    {
        _logger.LogTrace("{Method} ({wartungsanlage}, {gruppenanlage}, {rahmenanlage})", nameof(GetInfosAnzahlSonderpreiseAsync), wartungsanlage, gruppenanlage, rahmenanlage);

        var sonderpreiseAnzahl = await _ctx.WartungSonderpreise
            .Where(w => (w.AnlagenNr == wartungsanlage && w.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Wartungsanlage)
                || (w.AnlagenNr == gruppenanlage && w.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppenanlage)
                || (w.AnlagenNr == rahmenanlage && w.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Rahmenanlage))
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = sonderpreiseAnzahl,
            Art = ZusatzInfoAnzahlArt.Sonderpreise,
            ZusatzInfo = string.Empty
        };
    }

    /// <summary>
    /// Counts projects across the subordinate maintenance systems plus the system itself when one
    /// was resolved. For a Rahmenanlage this covers every Wartungsanlage in all of its groups, but
    /// not the frame or group numbers themselves.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlProjekteAsync(IEnumerable<string> untergeordneteWartungsanlagen, string? wartungsanlage)
    {
        _logger.LogTrace("{Method} ({untergeordneteWartungsanlagen}, {wartungsanlage})", nameof(GetInfosAnzahlProjekteAsync), untergeordneteWartungsanlagen, wartungsanlage);

        // A null or empty wartungsanlage is left out rather than added to the list of numbers.
        var anlagen = !string.IsNullOrEmpty(wartungsanlage)
            ? untergeordneteWartungsanlagen.Concat(new[] { wartungsanlage })
            : untergeordneteWartungsanlagen;

        var projekteAnzahl = await _ctx.Projekt
            .Where(w => anlagen.Contains(w.AnlagenNr))
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = projekteAnzahl,
            Art = ZusatzInfoAnzahlArt.Projekte,
            ZusatzInfo = string.Empty
        };
    }

    /// <summary>
    /// Only assignments stored against exactly this number and Anlagenart are counted; addresses of
    /// parent or child systems are not included.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlAdressenAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart anlagenart)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(GetInfosAnzahlAdressenAsync), anlagenNr, anlagenart);

        var adressenAnzahl = await _ctx.WartungAdresszuordnungen
            .Where(w => w.AnlagenNr == anlagenNr)
            .Where(w => w.Anlagenart == anlagenart)
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = adressenAnzahl,
            Art = ZusatzInfoAnzahlArt.Adressen,
            ZusatzInfo = ZusatzInfoAdressen
        };
    }

    /// <summary>
    /// Like the address count, only contracts on this exact number and Anlagenart are counted.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlVertraegeAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart anlagenart)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(GetInfosAnzahlVertraegeAsync), anlagenNr, anlagenart);

        var vertraegeAnzahl = await _ctx.WartungVertraege
            .Where(w => w.AnlagenNummer == anlagenNr)
            .Where(w => w.Anlagenart == anlagenart)
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = vertraegeAnzahl,
            Art = ZusatzInfoAnzahlArt.Vertraege,
            ZusatzInfo = ZusatzInfoVertraege
        };
    }

    /// <summary>
    /// Counts RegieWartung entries other than Sollmeldung that belong to the system, widened by
    /// hierarchy level. Any other Anlagenart value leaves the count at zero.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlAuftraegeAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart anlagenart, string gruppeAnlageNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart}, {gruppenanlage})", nameof(GetInfosAnzahlAuftraegeAsync), anlagenNr, anlagenart, gruppeAnlageNr);
        int auftraegeAnzahl = 0;

        switch (anlagenart)
        {
            // For a frame system, orders on the frame itself, on its group systems (via the
            // frame-to-group join) and on the maintenance systems inside those groups (via a
            // second join to WartungAnlagen) are all counted.
            case Model.Values.Wartungswesen.Anlagenart.Rahmenanlage:

                auftraegeAnzahl = await _ctx.RegieWartung.Where(w => w.Herkunft != Model.Values.Wartungswesen.Herkunft.Sollmeldung)
                .Where(r => r.Anlagennummer == anlagenNr && r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Rahmenanlage
                    || (r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppenanlage && _ctx.WartungRahmenanlagen.Join(_ctx.WartungGruppenanlagen,
                    rahmen => rahmen.AnlagenNr,
                    a => a.RahmenanlageNr,
                    (rahmen, a) => new { AnlagenNr = a.AnlagenNr, RahmenanlageNr = rahmen.AnlagenNr }).Where(g => g.RahmenanlageNr == anlagenNr).Select(g => g.AnlagenNr).ToList()
                    .Contains(r.Anlagennummer))
                    || (r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Wartungsanlage && _ctx.WartungRahmenanlagen.Join(_ctx.WartungGruppenanlagen,
                    rahmenanlage => rahmenanlage.AnlagenNr,
                    gruppenanlage => gruppenanlage.RahmenanlageNr,
                    (rahmenanlage, gruppenanlage) => new { RahmenanlageNr = rahmenanlage.AnlagenNr, GruppenanlageNr = gruppenanlage.AnlagenNr })
                    .Join(_ctx.WartungAnlagen,
                    g => g.GruppenanlageNr,
                    anlage => anlage.GruppenanlageNr,
                    (g, anlage) => new { g.RahmenanlageNr, g.GruppenanlageNr, AnlageNr = anlage.AnlagenNr }).Where(g => g.RahmenanlageNr == anlagenNr).Select(g => g.AnlageNr).ToList()
                    .Contains(r.Anlagennummer)))
                    .CountAsync();

                break;

            // For a group system, its own orders plus those of every maintenance system whose
            // GruppenanlageNr points to it are counted.
            case Model.Values.Wartungswesen.Anlagenart.Gruppenanlage:

                auftraegeAnzahl = await _ctx.RegieWartung.Where(w => w.Herkunft != Model.Values.Wartungswesen.Herkunft.Sollmeldung)
                        .Where(r => r.Anlagennummer == anlagenNr && r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppenanlage
                        || (r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Wartungsanlage && _ctx.WartungGruppenanlagen.Join(_ctx.WartungAnlagen,
                        g => g.AnlagenNr,
                        a => a.GruppenanlageNr,
                        (_, a) => new { a.AnlagenNr, a.GruppenanlageNr }).Where(g => g.GruppenanlageNr == anlagenNr).Select(g => g.AnlagenNr).ToList()
                        .Contains(r.Anlagennummer)))
                        .CountAsync();

                break;
            // For a single maintenance system, orders on its group are counted as well. A
            // group-level order therefore shows up in the count of every member system.
            case Model.Values.Wartungswesen.Anlagenart.Wartungsanlage:

                auftraegeAnzahl = await _ctx.RegieWartung.Where(w => w.Herkunft != Model.Values.Wartungswesen.Herkunft.Sollmeldung)
                        .Where(r => r.Anlagennummer == anlagenNr && r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Wartungsanlage
                        || (r.Anlagennummer == gruppeAnlageNr && r.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppenanlage)).CountAsync();

                break;
        }

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = auftraegeAnzahl,
            Art = ZusatzInfoAnzahlArt.Auftraege,
            ZusatzInfo = string.Empty
        };
    }

    /// <summary>
    /// Loads the due-date fields of all intervals for the system set from
    /// GetInfosAnzahlProjekteAsync's rule and counts them in memory. The first row of the
    /// descending due-date order supplies the month text.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlIntervalleAsync(IEnumerable<string> untergeordneteWartungsanlagen, string? wartungsanlage)
    {
        _logger.LogTrace("{Method} ({untergeordneteWartungsanlagen}, {wartungsanlage})", nameof(GetInfosAnzahlIntervalleAsync), untergeordneteWartungsanlagen, wartungsanlage);

        var anlagen = !string.IsNullOrEmpty(wartungsanlage)
            ? untergeordneteWartungsanlagen.Concat(new[] { wartungsanlage })
            : untergeordneteWartungsanlagen;

        // Only four fields are projected, because the month text needs only the due date.
        var wartungsintervalle = await _ctx.WartungIntervalle
            .Where(w => anlagen.Contains(w.AnlagenNummer))
            .OrderByDescending(w => w.NaechsteWartungFaelligAm)
            .Select(w => new Model.Entities.Wartungswesen.WartungIntervalle
            {
                IntervallArt = w.IntervallArt,
                MonatKw = w.MonatKw,
                WartungsJahr = w.WartungsJahr,
                NaechsteWartungFaelligAm = w.NaechsteWartungFaelligAm
            })
            .ToListAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = wartungsintervalle.Count,
            Art = ZusatzInfoAnzahlArt.Wartungen,
            ZusatzInfo = await GetZusatzInfoBeschreibungFaelligkeitAsync(wartungsintervalle)
        };
    }

    /// <summary>
    /// Rooms are matched through MaskeVorgangsnummer rather than a system number column.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlRaumInfosAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(GetInfosAnzahlRaumInfosAsync), anlagenNr);

        var raumInfosAnzahl = await _ctx.RaumbuchVerzeichnisStrukturWartung
            .Where(w => w.MaskeVorgangsnummer == anlagenNr)
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = raumInfosAnzahl,
            Art = ZusatzInfoAnzahlArt.RaumInfos,
            ZusatzInfo = ZusatzInfoRaeume
        };
    }

    /// <summary>
    /// Devices are matched through their Ebene navigation's AnlagenNummer, so only devices whose
    /// level belongs to this system are counted.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlGeraetedatenAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(GetInfosAnzahlGeraetedatenAsync), anlagenNr);

        var geraetedatenAnzahl = await _ctx.WartungGeraete
            .Where(w => w.Ebene!.AnlagenNummer == anlagenNr)
            .CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = geraetedatenAnzahl,
            Art = ZusatzInfoAnzahlArt.Geraetedaten,
            ZusatzInfo = ZusatzInfoBauteile
        };
    }

    /// <summary>
    /// Counts measurement rows stored directly against this system number.
    /// </summary>
    private async Task<DtoAnlagenZusatzInfosAnzahl> GetInfosAnzahlMessdatenAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(GetInfosAnzahlMessdatenAsync), anlagenNr);

        var messdatenAnzahl = await _ctx.WartungMessdaten.Where(w => w.AnlagenNummer == anlagenNr).CountAsync();

        return new DtoAnlagenZusatzInfosAnzahl
        {
            Anzahl = messdatenAnzahl,
            Art = ZusatzInfoAnzahlArt.Messdaten,
            ZusatzInfo = ZusatzInfoMessdaten
        };
    }

    /// <summary>
    /// Uses only the first interval, which after the caller's descending order has the latest due
    /// date. An empty list or a first row without a due date yields null, so ZusatzInfo stays null
    /// for that entry.
    /// </summary>
    private async Task<string?> GetZusatzInfoBeschreibungFaelligkeitAsync(IEnumerable<Model.Entities.Wartungswesen.WartungIntervalle> wartungsintervalle)
    {
        if (wartungsintervalle.FirstOrDefault()?.NaechsteWartungFaelligAm is DateTime naechsteWartung)
        {
            // Only the month of the date is used, so the year is ignored; a due date in the third
            // month of any year passes 3.
            int monat = naechsteWartung.Month;

            return await GetFaelligkeitausIntervallAsync(monat);
        }

        return null;
    }


    /// <summary>
    /// Returns the lookup text whose enum key, cast to int, equals the given number, or null when
    /// no key matches. It checks read access again, so each interval entry triggers a second rights
    /// check.
    /// </summary>
    private async Task<string?> GetFaelligkeitausIntervallAsync(int intervall)
    {
        _logger.LogTrace("{Method} ({intervall})", nameof(GetFaelligkeitausIntervallAsync), intervall);
        await _rechtService.EnsureZugriffAsync(Recht.WartungHauptmenue, RechtLevel.Lesen);

        return GetFaelligkeitenLookup().Where(f => (int)f.Key == intervall).Select(f => f.Value).FirstOrDefault();
    }

    /// <summary>
    /// Builds a fresh dictionary on each call, mapping every Faelligkeit value to its short display
    /// text.
    /// </summary>
    public IDictionary<Model.Values.Wartungswesen.Faelligkeit, string> GetFaelligkeitenLookup()
    {
        return new Dictionary<Model.Values.Wartungswesen.Faelligkeit, string>
        {
            { Model.Values.Wartungswesen.Faelligkeit.FaelligJan, "fällig im Jan." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligFeb, "fällig im Feb." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligMaer, "fällig im Mär." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligApr, "fällig im Apr." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligMai, "fällig im Mai" },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligJun, "fällig im Jun." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligJul, "fällig im Jul." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligAug, "fällig im Aug." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligSep, "fällig im Sep." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligOkt, "fällig im Okt." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligNov, "fällig im Nov." },
            { Model.Values.Wartungswesen.Faelligkeit.FaelligDez, "fällig im Dez." },
        };
    }

    /// <summary>
    /// Returns three dashboard entries in the order Ueberfaellige, Vereinbarte, Stoerungen. Each
    /// entry carries a count, the number of systems, the age in days of its oldest item, and
    /// planned hours.
    /// </summary>
    public async Task<IEnumerable<DtoWartungsInfo>> LoadWartungsInfosAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadWartungsInfosAsync));
        await _rechtService.EnsureZugriffAsync(Recht.WartungHauptmenue, RechtLevel.Lesen);

        var infos = new List<DtoWartungsInfo>();

        // The three ages are computed up front in one pass and then placed into the matching entry
        // below.
        var (tageAeltestesIntervall, tageAeltesterManuellerAuftrag, tageAeltesterTerminiert) = await GetTageAeltesteWartungenAsync();

        // Overdue figures ask the interval service with false and today as cutoff;
        // GetTageAeltesteWartungenAsync uses the same pair for the age of the oldest item.
        infos.Add(new DtoWartungsInfo
        {
            Art = Enums.Wartungswesen.WartungsInfoArt.Ueberfaellige,
            Anzahl = await _wartungIntervallService.LoadFaelligeIntervalleAnzahlAsync(false, DateTime.Today),
            AnzahlAnlagen = await _wartungIntervallService.LoadFaelligeIntervalleAnlagenAnzahlAsync(false, DateTime.Today),
            TageAeltesterAuftrag = tageAeltestesIntervall,
            Planstunden = await _wartungIntervallService.LoadFaelligeIntervallePlanstundenAsync(false, DateTime.Today),
        });

        // Agreed work adds two sources: intervals queried with true up to the last day of this
        // month, and open orders with terminiert true. Count and planned hours are each the sum of
        // both, while the system count comes from a separate distinct query.
        infos.Add(new DtoWartungsInfo
        {
            Art = Enums.Wartungswesen.WartungsInfoArt.Vereinbarte,
            Anzahl = await _wartungIntervallService.LoadFaelligeIntervalleAnzahlAsync(true, GetLastDayOfCurrentMonth()) + await _wartungAuftragService.LoadOffeneAuftraegeAnzahlAsync(terminiert: true, nurManuelle: false),
            AnzahlAnlagen = await LoadAnzahlAnlagenFaelligeTerminierteIntervalleUndAuftraegeAsync(),
            TageAeltesterAuftrag = tageAeltesterTerminiert,
            Planstunden = await _wartungIntervallService.LoadFaelligeIntervallePlanstundenAsync(true, GetLastDayOfCurrentMonth()) + await _wartungAuftragService.LoadOffeneAuftraegePlanstundenAsync(terminiert: true, nurManuelle: false)
        });

        // Disruptions are open orders that are manual and not terminiert; count, systems and hours
        // all come from the order service.
        infos.Add(new DtoWartungsInfo
        {
            Art = Enums.Wartungswesen.WartungsInfoArt.Stoerungen,
            Anzahl = await _wartungAuftragService.LoadOffeneAuftraegeAnzahlAsync(terminiert: false, nurManuelle: true),
            AnzahlAnlagen = await _wartungAuftragService.LoadOffeneManuelleAuftraegeAnlagenAnzahlAsync(),
            TageAeltesterAuftrag = tageAeltesterManuellerAuftrag,
            Planstunden = await _wartungAuftragService.LoadOffeneAuftraegePlanstundenAsync(terminiert: false, nurManuelle: true)
        });

        return infos;
    }

    /// <summary>
    /// Converts three oldest dates into whole days before DateTime.Now. TimeSpan.Days truncates, so
    /// 36 hours gives 1. A missing date gives 0, and a date later than now gives a negative value.
    /// </summary>
    private async Task<(int tageAeltestesIntervall, int tageAeltesterManuellerAuftrag, int tageAeltesterTerminiert)> GetTageAeltesteWartungenAsync()
    {
        var intervallDatum = await _wartungIntervallService.LoadDatumAeltestesFaelligesIntervallAsync(false, DateTime.Today);
        var aeltestesIntervall = intervallDatum.HasValue ? DateTime.Now.Subtract(intervallDatum.Value) : TimeSpan.Zero;

        // The agreed age takes the earlier of two sources, resolved by
        // DetermineDatumAeltesteVereinbarteWartungAsync.
        var terminiertDatum = await DetermineDatumAeltesteVereinbarteWartungAsync();
        var aeltesterTerminiert = terminiertDatum.HasValue ? DateTime.Now.Subtract(terminiertDatum.Value) : TimeSpan.Zero;

        var auftragDatum = await _wartungAuftragService.LoadDatumAeltesterAuftragAsync(false, true);
        var aeltesterAuftrag = auftragDatum.HasValue ? DateTime.Now.Subtract(auftragDatum.Value) : TimeSpan.Zero;

        // The tuple order is interval, manual order, terminated, which must match the
        // deconstruction in LoadWartungsInfosAsync.
        return (aeltestesIntervall.Days, aeltesterAuftrag.Days, aeltesterTerminiert.Days);
    }

    /// <summary>
    /// Picks the earlier of the oldest interval date and oldest order date, using the same filters
    /// as the Vereinbarte count. Null is returned only when both are missing. Equal dates return
    /// the interval date.
    /// </summary>
    private async Task<DateTime?> DetermineDatumAeltesteVereinbarteWartungAsync()
    {
        var intervallDatum = await _wartungIntervallService.LoadDatumAeltestesFaelligesIntervallAsync(true, GetLastDayOfCurrentMonth());
        var auftragDatum = await _wartungAuftragService.LoadDatumAeltesterAuftragAsync(true, false);

        if (!intervallDatum.HasValue && !auftragDatum.HasValue)
            return null;
        if (!intervallDatum.HasValue && auftragDatum.HasValue)
            return auftragDatum.Value;
        if (intervallDatum.HasValue && !auftragDatum.HasValue)
            return intervallDatum.Value;

        return intervallDatum > auftragDatum ? auftragDatum.Value : intervallDatum.Value;
    }

    /// <summary>
    /// Lists the systems behind one dashboard entry: maintenance systems sorted by number, followed
    /// by group systems sorted by number. The two parts are sorted separately, not as one list.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultWartung>> LoadAnlagenByWartungsInfoFilterAsync(WartungsInfoArt art)
    {
        _logger.LogTrace("{Method} ({art})", nameof(LoadAnlagenByWartungsInfoFilterAsync), art);

        IEnumerable<string> wartungsanlagenNummern;
        // Starts empty because the Ueberfaellige case produces maintenance systems only.
        IEnumerable<string> gruppenanlagenNummern = Array.Empty<string>();
        await _rechtService.EnsureZugriffAsync(Recht.WartungHauptmenue, RechtLevel.Lesen);

        switch (art)
        {
            case WartungsInfoArt.Ueberfaellige:
                wartungsanlagenNummern = await _wartungIntervallService.LoadFaelligeIntervalleAnlagennummerAsync(false, DateTime.Today);
                break;
            case WartungsInfoArt.Vereinbarte:
                var intervalle = await _wartungIntervallService.LoadFaelligeIntervalleAnlagennummerAsync(true, GetLastDayOfCurrentMonth());
                var auftraege = await _wartungAuftragService.LoadOffeneAuftraegeAnlagennummerAsync(Model.Values.Wartungswesen.Anlagenart.Wartungsanlage, terminiert: true, nurManuelle: false);
                // Interval and order numbers can overlap, so Distinct keeps a system listed once.
                // For example, intervals A, B and orders B, C give A, B, C.
                wartungsanlagenNummern = intervalle.Concat(auftraege).Distinct();

                gruppenanlagenNummern = await _wartungAuftragService.LoadOffeneAuftraegeAnlagennummerAsync(Model.Values.Wartungswesen.Anlagenart.Gruppenanlage, terminiert: true, nurManuelle: false);
                break;
            case WartungsInfoArt.Stoerungen:
                wartungsanlagenNummern = await _wartungAuftragService.LoadOffeneAuftraegeAnlagennummerAsync(Model.Values.Wartungswesen.Anlagenart.Wartungsanlage, false, true);

                gruppenanlagenNummern = await _wartungAuftragService.LoadOffeneAuftraegeAnlagennummerAsync(Model.Values.Wartungswesen.Anlagenart.Gruppenanlage, false, true);
                break;
            default:
                // Any other art value fails here, before a mapper is built or a query runs.
                throw new AlvedorArgumentException($"Wartungsinfoart \"{art}\" ist nicht definiert.", nameof(art));
        }

        // Both maps are registered because maintenance and group systems are projected into the
        // same DtoSearchResultWartung type.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAnlageSearch();
            cfg.MapGruppeSearch();
        });

        var wartungsanlagen = await _ctx.WartungAnlagen
            .Where(w => wartungsanlagenNummern.Contains(w.AnlagenNr))
            .ProjectTo<DtoSearchResultWartung>(mapper)
            .OrderBy(a => a.AnlagenNr)
            .ToListAsync();

        var gruppenanlagen = await _ctx.WartungGruppenanlagen
            .Where(w => gruppenanlagenNummern.Contains(w.AnlagenNr))
            .ProjectTo<DtoSearchResultWartung>(mapper)
            .OrderBy(a => a.AnlagenNr)
            .ToListAsync();

        return wartungsanlagen.Concat(gruppenanlagen);
    }

    /// <summary>
    /// Returns the maintenance systems and group systems below the given system. A frame resolves
    /// its groups and then their systems. A group yields its own systems with an empty group list.
    /// A maintenance system, or any other art, yields two empty lists.
    /// </summary>
    private async Task<(IList<string>, IList<string>)> GetUntergeordneteAnlagenAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart anlagenart)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(GetUntergeordneteAnlagenAsync), anlagenNr, anlagenart);
        var wartungsanlagen = new List<string>();
        var gruppenanlagen = new List<string>();

        switch (anlagenart)
        {
            case Model.Values.Wartungswesen.Anlagenart.Rahmenanlage:
                // The group list must be loaded first, since it is the input for the maintenance
                // system lookup on the next line.
                gruppenanlagen = (await GetGruppenanlagenForRahmenanlageAsync(anlagenNr)).ToList();
                wartungsanlagen.AddRange(await GetWartungsanlagenForGruppenanlagenAsync(gruppenanlagen));
                break;
            case Model.Values.Wartungswesen.Anlagenart.Gruppenanlage:
                wartungsanlagen.AddRange(await GetWartungsanlagenForGruppenanlagenAsync(new[] { anlagenNr }));
                break;
        }

        return (wartungsanlagen, gruppenanlagen);
    }

    private async Task<IEnumerable<string>> GetGruppenanlagenForRahmenanlageAsync(string rahmenanlagenNummer)
    {
        _logger.LogTrace("{Method} ({rahmenanlagenNummer})", nameof(GetGruppenanlagenForRahmenanlageAsync), rahmenanlagenNummer);

        return await _ctx.WartungGruppenanlagen.Where(w => w.RahmenanlageNr == rahmenanlagenNummer).Select(w => w.AnlagenNr).ToListAsync();
    }

    /// <summary>
    /// Matches maintenance systems whose GruppenanlageNr is in the given set; an empty set yields
    /// an empty list.
    /// </summary>
    private async Task<IEnumerable<string>> GetWartungsanlagenForGruppenanlagenAsync(IEnumerable<string> gruppenanlagenNummern)
    {
        _logger.LogTrace("{Method} ({gruppenanlagenNummern})", nameof(GetWartungsanlagenForGruppenanlagenAsync), gruppenanlagenNummern);

        return await _ctx.WartungAnlagen.Where(w => gruppenanlagenNummern.Contains(w.GruppenanlageNr)).Select(w => w.AnlagenNr).ToListAsync();
    }

    /// <summary>
    /// Returns the frame number stored on the group, or null when no group with that number exists.
    /// </summary>
    private async Task<string?> GetRahmenanlageForGruppenanlageAsync(string gruppenanlagenNummer)
    {
        _logger.LogTrace("{Method} ({gruppenanlagenNummer})", nameof(GetRahmenanlageForGruppenanlageAsync), gruppenanlagenNummer);

        return await _ctx.WartungGruppenanlagen
            .Where(w => w.AnlagenNr == gruppenanlagenNummer)
            .Select(w => w.RahmenanlageNr)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Fills the given level and every level above it, leaving lower levels null. A frame sets only
    /// rahmenanlage. A group also looks up its frame. A maintenance system looks up its group and,
    /// if one exists, that group's frame.
    /// </summary>
    private async Task<(string? wartungsanlage, string? gruppenanlage, string? rahmenanlage)> GetAnlagenHierarchieAsync(string anlagenNr, Model.Values.Wartungswesen.Anlagenart art)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {art})", nameof(GetAnlagenHierarchieAsync), anlagenNr, art);
        string? wartungsanlage = null;
        string? gruppenanlage = null;
        string? rahmenanlage = null;

        switch (art)
        {
            case Model.Values.Wartungswesen.Anlagenart.Rahmenanlage:
                rahmenanlage = anlagenNr;
                break;
            case Model.Values.Wartungswesen.Anlagenart.Gruppenanlage:
                gruppenanlage = anlagenNr;
                rahmenanlage = await GetRahmenanlageForGruppenanlageAsync(anlagenNr);
                break;
            case Model.Values.Wartungswesen.Anlagenart.Wartungsanlage:
                wartungsanlage = anlagenNr;
                gruppenanlage = await _ctx.WartungAnlagen.Where(w => w.AnlagenNr == anlagenNr).Select(w => w.GruppenanlageNr).FirstOrDefaultAsync();
                // A maintenance system without a group skips the frame lookup, so both parent
                // levels stay null or empty.
                if (!string.IsNullOrEmpty(gruppenanlage))
                {
                    rahmenanlage = await GetRahmenanlageForGruppenanlageAsync(gruppenanlage);
                }
                break;
        }

        return (wartungsanlage, gruppenanlage, rahmenanlage);
    }

    /// <summary>
    /// Counts distinct (number, Anlagenart) pairs from two sources: open terminated RegieWartung
    /// rows from Auftragspool or Intervall, and terminated intervals due by month end. Both lists
    /// are loaded before Distinct, so duplicates are removed in memory by the anonymous type's
    /// value equality.
    /// </summary>
    private async Task<int> LoadAnzahlAnlagenFaelligeTerminierteIntervalleUndAuftraegeAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAnzahlAnlagenFaelligeTerminierteIntervalleUndAuftraegeAsync));

        var intervalle = await _ctx.RegieWartung
            .Where(r => r.Herkunft == Model.Values.Wartungswesen.Herkunft.Auftragspool || r.Herkunft == Model.Values.Wartungswesen.Herkunft.Intervall)
            .WhereOffeneWartauftraege()
            .WhereTerminiert(true)
            .Select(r => new { Nummer = r.Anlagennummer, Art = r.Anlagenart })
            .ToListAsync();

        // Intervals are tagged as Wartungsanlage, so a system with both an open order and a due
        // interval counts once. The same number stored as a group counts separately. Rows without
        // a due date are excluded.
        var intervalleUmGruppenAnlage = await _ctx.WartungIntervalle.Where(i => i.NaechsteWartungFaelligAm <= GetLastDayOfCurrentMonth()).Where(i => i.NaechsteWartungFaelligAm != null).WhereTerminiert(true)
            .Select(i => new { Nummer = i.AnlagenNummer, Art = Model.Values.Wartungswesen.Anlagenart.Wartungsanlage }).ToListAsync();

        return intervalle
            .Concat(intervalleUmGruppenAnlage).Distinct().Count();
    }

    /// <summary>
    /// Builds the last calendar day of today's month from DaysInMonth, so a 30-day month gives day
    /// 30 and a leap-year February gives day 29. The time part is midnight.
    /// </summary>
    private DateTime GetLastDayOfCurrentMonth()
    {
        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month));
    }
}
