/*
 * Works out the current user's standard working-time schedule and daily target hours over a date
 * range. LoadRegelarbeitszeitenAsync turns every schedule row into a dictionary of DTOs with seven
 * weekday entries. The user's dated assignment records decide which schedule applies on a given
 * day. The range method walks the range day by day, combining that lookup with general holidays
 * from the holiday service. Every user-specific query filters by the Personalnummer from the
 * injected user context, so results depend on who is calling.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Holds no state of its own beyond the injected services, so each method reads fresh data from the
/// context on every call.
/// </summary>
internal class RegelarbeitzeitService(ILogger<RegelarbeitzeitService> logger,
                                     IAlvedorContext ctx,
                                     IBenutzerContext benutzerContext,
                                     ICultureService cultureService,
                                     IFeiertagService feiertagService,
                                     IRegelarbeitszeitBerechnungService regelarbeitszeitBerechnungService) : IRegelarbeitzeitService
{
    private readonly ILogger<RegelarbeitzeitService> _logger = logger;

    private readonly IAlvedorContext _ctx = ctx;

    /// <summary>
    /// Supplies the Personalnummer that scopes every personnel query in this class to the calling
    /// user.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext = benutzerContext;

    private readonly ICultureService _cultureService = cultureService;

    private readonly IFeiertagService _feiertagService = feiertagService;

    private readonly IRegelarbeitszeitBerechnungService _regelarbeitszeitBerechnungService = regelarbeitszeitBerechnungService;

    /// <summary>
    /// Takes the user's assignments sorted newest first and returns the first one valid on or
    /// before the date, which is the latest one in effect. With entries valid from March (id 5) and
    /// January (id 2), a day in February yields 2. If nothing matches, FirstOrDefault returns the
    /// default tuple, so the result is 0.
    /// </summary>
    public async Task<int> LoadGueltigeRegelarbeitszeitIdAsync(DateTime datum)
    {
        _logger.LogTrace("{Method} ({datum})", nameof(LoadGueltigeRegelarbeitszeitIdAsync), datum);

        // The filter runs in memory after the list is loaded. A null GueltigAb compares as false
        // under lifted operators, so such entries never match.
        return (await LoadRegelarbeitszeitBewertungAsync()).Where(b => b.GueltigAb <= datum).FirstOrDefault().RegelAzId;
    }

    /// <summary>
    /// Returns the schedule linked directly on the user's personnel record, not the dated
    /// assignment. It returns null when there is no personnel row, no linked id, or an id missing
    /// from the schedule dictionary.
    /// </summary>
    public async Task<DtoRegelarbeitszeit?> LoadRegelarbeitszeitZuBenutzerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadRegelarbeitszeitZuBenutzerAsync));

        var regelarbeitszeiten = await LoadRegelarbeitszeitenAsync();

        var regelarbeitszeitId = await _ctx.Personal.Where(p => p.PersonalNr == _benutzerContext.Personalnummer)
                                                    .Select(p => p.RegelarbeitszeitId)
                                                    .FirstOrDefaultAsync();

        return regelarbeitszeitId == null ? null : (regelarbeitszeiten.ContainsKey(regelarbeitszeitId.Value) ? regelarbeitszeiten[regelarbeitszeitId.Value] : null);
    }

    /// <summary>
    /// Produces one entry per calendar day from von.Date through bis.Date inclusive, ignoring the
    /// time parts. For example, von on Monday at 10:00 and bis on Wednesday at 08:00 give three
    /// entries, and bis earlier than von gives none.
    /// </summary>
    public async Task<IEnumerable<DtoRegelarbeitszeitNetto>> LoadRegelarbeitszeitZuBenutzerAsync(DateTime von, DateTime bis)
    {
        _logger.LogTrace("{Method} ({von}, {bis})", nameof(LoadRegelarbeitszeitZuBenutzerAsync), von, bis);

        var alleFeiertage = await _feiertagService.LoadFeiertageAsync(von, bis);
        // Only holidays of kind Allgemein reduce target hours, and all other kinds are dropped
        // here.
        var feiertageInZeitraum = alleFeiertage.Where(f => f.Art == Model.Values.FeiertagArt.Allgemein).ToList();
        var tage = new List<DtoRegelarbeitszeitNetto>();
        var tag = von.Date;

        var regelarbeitszeiten = await LoadRegelarbeitszeitenAsync();

        while (tag < bis.AddDays(1).Date)
        {
            var rz = new DtoRegelarbeitszeitNetto
            {
                Datum = tag
            };
            // Matching uses exact DateTime equality, so a holiday only applies when its Datum sits
            // at midnight of the day.
            var feiertag = feiertageInZeitraum.FirstOrDefault(f => f.Datum == tag);

            // Queries the user's assignments again for each day in the range.
            var regelarbeitszeitId = await LoadGueltigeRegelarbeitszeitIdAsync(tag);
            // Days whose assignment resolves to an unknown id, including 0 when none is valid yet,
            // are still emitted with SollStunden left at its default.
            if (!regelarbeitszeiten.ContainsKey(regelarbeitszeitId))
            {
                tage.Add(rz);
                tag = tag.AddDays(1);
                continue;
            }
            // First cannot fail for a known id, because LoadRegelarbeitszeitenAsync always builds
            // one entry per DayOfWeek.
            var wochentag = regelarbeitszeiten[regelarbeitszeitId].Wochentag.First(t => t.Wochentag == tag.DayOfWeek);

            if (feiertag == null)
            {
                rz.SollStunden = wochentag.Regelarbeitszeit ?? 0;
            }
            else if (feiertag.Ganztag == true)
            {
                rz.SollStunden = 0;
            }
            else
            {
                // For a partial holiday, the three time blocks of the weekday are each passed to
                // CalculateArbeitszeit together with the holiday's start and end times of day. The
                // three results are summed into the target hours.
                var stunden = _regelarbeitszeitBerechnungService.CalculateArbeitszeit(wochentag.Block1Von, wochentag.Block1Bis, feiertag.UhrzeitVon.TimeOfDay, feiertag.UhrzeitBis.TimeOfDay);
                stunden += _regelarbeitszeitBerechnungService.CalculateArbeitszeit(wochentag.Block2Von, wochentag.Block2Bis, feiertag.UhrzeitVon.TimeOfDay, feiertag.UhrzeitBis.TimeOfDay);
                stunden += _regelarbeitszeitBerechnungService.CalculateArbeitszeit(wochentag.Block3Von, wochentag.Block3Bis, feiertag.UhrzeitVon.TimeOfDay, feiertag.UhrzeitBis.TimeOfDay);
                rz.SollStunden = stunden;
            }

            tage.Add(rz);   

            tag = tag.AddDays(1);
        }

        return tage;
    }

    /// <summary>
    /// The selector passed to ToDictionaryAsync runs in memory on each loaded row. That lets it
    /// call ParseTimeSpan with the current culture, which a database query could not translate.
    /// Keys are the schedule ids.
    /// </summary>
    public Task<Dictionary<int, DtoRegelarbeitszeit>> LoadRegelarbeitszeitenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadRegelarbeitszeitenAsync));

        return _ctx.RegelArbeitszeit.ToDictionaryAsync(r => r.Id, r => new DtoRegelarbeitszeit()
        {
            Id = r.Id,
            Bezeichnung = r.Bezeichnung,
            Wochentag = [
                new DtoRegelarbeitszeitWochentag()
                {
                    // A null daily hours value becomes 0 through GetValueOrDefault before the cast
                    // to decimal. The block start and end strings are parsed with the culture from
                    // the culture service.
                    Wochentag = DayOfWeek.Monday,
                    Regelarbeitszeit = (decimal)r.MonArbZt.GetValueOrDefault(),
                    Block1Von = r.MonVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.MonBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.MonVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.MonBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.MonVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.MonBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Tuesday,
                    Regelarbeitszeit = (decimal)r.DieArbZt.GetValueOrDefault(),
                    Block1Von = r.DieVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.DieBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.DieVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.DieBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.DieVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.DieBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Wednesday,
                    Regelarbeitszeit = (decimal)r.MitArbZt.GetValueOrDefault(),
                    Block1Von = r.MitVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.MitBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.MitVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.MitBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.MitVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.MitBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Thursday,
                    Regelarbeitszeit = (decimal)r.DonArbZt.GetValueOrDefault(),
                    Block1Von = r.DonVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.DonBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.DonVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.DonBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.DonVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.DonBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Friday,
                    Regelarbeitszeit = (decimal)r.FreArbZt.GetValueOrDefault(),
                    Block1Von = r.FreVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.FreBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.FreVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.FreBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.FreVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.FreBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Saturday,
                    Regelarbeitszeit = (decimal)r.SamArbZt.GetValueOrDefault(),
                    Block1Von = r.SamVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.SamBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.SamVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.SamBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.SamVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.SamBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                },
                new DtoRegelarbeitszeitWochentag()
                {
                    Wochentag = DayOfWeek.Sunday,
                    Regelarbeitszeit = (decimal)r.SonArbZt.GetValueOrDefault(),
                    Block1Von = r.SonVon1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block1Bis = r.SonBis1.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Von = r.SonVon2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block2Bis = r.SonBis2.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Von = r.SonVon3.ParseTimeSpan(_cultureService.CurrentCulture),
                    Block3Bis = r.SonBis3.ParseTimeSpan(_cultureService.CurrentCulture),
                }
            ]
        });
    }

    /// <summary>
    /// Flattens the assignment records of every personnel row matching the user's Personalnummer
    /// into (GueltigAb, RegelAzId) pairs. The pairs are ordered by GueltigAb descending, which
    /// LoadGueltigeRegelarbeitszeitIdAsync relies on to pick the latest valid entry first.
    /// </summary>
    private Task<List<(DateTime? GueltigAb, int RegelAzId)>> LoadRegelarbeitszeitBewertungAsync()
    {
        return _ctx.Personal.Where(p => p.PersonalNr == _benutzerContext.Personalnummer)
                            .SelectMany(p => p.Bewertungen)
                            .OrderByDescending(p => p.GueltigAb)
                            .Select(b => new ValueTuple<DateTime?, int>(b.GueltigAb, b.RegelAzId))
                            .ToListAsync();
    }
}
