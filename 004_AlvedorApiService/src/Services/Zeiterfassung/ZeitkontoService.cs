/*
 * Builds the signed-in employee's time account for the year of the reference date. It loads that
 * employee's bookings from the start of the previous year to the end of the reference year in one
 * query and tags each booking with its processing flag. It then narrows them to the reference year
 * and to the reference day, and picks groups of flags through a local helper. Target hours come
 * from the regular-working-time service, and carry-over values come from the personnel record. The
 * flexitime balance reads SollIstDifferenz from the object already filled with SollStunden and
 * IstStunden.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values.Zeiterfassung;
using Alvedor.Api.Service.Dto.Zeiterfassung.Zeitkonto;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Zeiterfassung;

/// <summary>
/// Zeitkonto des angemeldeten Mitarbeiters vom Jahresbeginn bis zum Stichtag: Soll- und Iststunden, Urlaub, Gleitzeit, Kranktage.
/// </summary>
internal class ZeitkontoService(
    ILogger<ZeitkontoService> logger,
    IAlvedorContext ctx,
    IBenutzerContext benutzerContext,
    IRegelarbeitzeitService regelarbeitzeitService) : IZeitkontoService
{
    /// <summary>
    /// Only the year of datum and its calendar day matter; its time of day plays no part in any
    /// cut-off.
    /// </summary>
    public async Task<DtoZeitkonto> LoadZeitKontoAsync(DateTime datum)
    {
        logger.LogTrace("{Method} ({datum})", nameof(LoadZeitKontoAsync), datum);

        // Every query below filters by this personnel number, so the account only ever covers the
        // current user.
        var personalNr = benutzerContext.Personalnummer;
        var jahresbeginn = new DateTime(datum.Year, 1, 1);
        // jahresende is exclusive: a date in March of year Y gives the range 1 January Y up to,
        // but not including, 1 January Y+1.
        var jahresende = jahresbeginn.AddYears(1);

        // The range starts a year early so that the previous year's sick days can be summed. The
        // mapping runs in memory after ToListAsync, where null fields become 0 or
        // DateTime.MinValue.
        var buchungen = (await ctx.Arbeitszeit
                .Where(a => a.PersonalNr == personalNr && a.Datum >= jahresbeginn.AddYears(-1) && a.Datum < jahresende)
                .Select(a => new { a.Datum, a.LohnArtId, a.StdBzwAnzahl, a.BerTage, Merker = a.Lohnart.VerarbMerker })
                .ToListAsync())
            .Select(a => (a.Merker, Buchung: new DtoZeitkontoBuchung
                {
                    EintragArt = EintragArt(a.Merker),
                    Lohnart = a.LohnArtId ?? 0,
                    IstStunden = (decimal)(a.StdBzwAnzahl ?? 0),
                    Tage = (decimal)(a.BerTage ?? 0),
                    Datum = a.Datum ?? DateTime.MinValue
                }))
            .ToList();

        var imJahr = buchungen.Where(b => b.Buchung.Datum >= jahresbeginn).ToList();
        // The cut-off is midnight after the reference day, so bookings on that day count whatever
        // time they carry.
        var bisStichtag = imJahr.Where(b => b.Buchung.Datum < datum.Date.AddDays(1)).ToList();
        // Keeps the bookings whose flag is in the given set. None of the sets contains null, so a
        // booking without a flag never matches.
        List<DtoZeitkontoBuchung> Buchungen(VerarbeitungsMerker?[] merker, IEnumerable<(VerarbeitungsMerker? Merker, DtoZeitkontoBuchung Buchung)> quelle)
            => quelle.Where(b => merker.Contains(b.Merker)).Select(b => b.Buchung).ToList();

        // Actual hours count worked hours together with vacation, sickness and school bookings.
        var anwesend = new VerarbeitungsMerker?[] { VerarbeitungsMerker.EingerechneteStunden, VerarbeitungsMerker.Urlaub, VerarbeitungsMerker.Krankheit, VerarbeitungsMerker.Schule };
        var urlaub = new VerarbeitungsMerker?[] { VerarbeitungsMerker.Urlaub };
        var krank = new VerarbeitungsMerker?[] { VerarbeitungsMerker.Krankheit };
        var gleitzeitKorrektur = new VerarbeitungsMerker?[] { VerarbeitungsMerker.GleitzeitKorrektur };
        var gleitzeitAuszahlung = new VerarbeitungsMerker?[] { VerarbeitungsMerker.GleitzeitAuszahlung };
        var gleitzeitBuchung = new VerarbeitungsMerker?[] { VerarbeitungsMerker.GleitzeitBuchung };

        // If no personnel row exists this is null, and all carry-over values below fall back to 0.
        var personal = await ctx.Personal.Where(p => p.PersonalNr == personalNr)
            .Select(p => new { p.PersRestUrlaub, p.PersJahresUrlaub, p.PersUeberstundenVorjahr })
            .FirstOrDefaultAsync();

        // Target and actual hours both cover 1 January up to the reference day.
        var zeitkonto = new DtoZeitkonto
        {
            SollStunden = (await regelarbeitzeitService.LoadRegelarbeitszeitZuBenutzerAsync(jahresbeginn, datum.Date)).Sum(t => t.SollStunden),
            IstStunden = Buchungen(anwesend, bisStichtag).Sum(b => b.IstStunden),
        };

        // Vacation takes the whole year, future bookings included; GebuchtBisHeute applies the day
        // cut-off only for its own sum.
        var urlaubImJahr = Buchungen(urlaub, imJahr);
        zeitkonto.Urlaub = new DtoUrlaub
        {
            UebertragVorjahr = (decimal)(personal?.PersRestUrlaub ?? 0),
            AnspruchLaufendesJahr = (decimal)(personal?.PersJahresUrlaub ?? 0),
            GebuchtBisHeute = urlaubImJahr.Where(b => b.Datum < datum.Date.AddDays(1)).Sum(b => b.Tage),
            GebuchtBisJahresende = urlaubImJahr.Sum(b => b.Tage),
            Buchungen = urlaubImJahr
        };

        // Sick days come from the full two-year list, which is split at jahresbeginn into the
        // previous and the current year.
        var kranktage = Buchungen(krank, buchungen);
        zeitkonto.Kranktage = new DtoKranktage
        {
            Vorjahr = kranktage.Where(b => b.Datum < jahresbeginn).Sum(b => b.Tage),
            AktuellesJahr = kranktage.Where(b => b.Datum >= jahresbeginn).Sum(b => b.Tage),
            Buchungen = kranktage.Where(b => b.Datum >= jahresbeginn).ToList()
        };

        // The listed flexitime bookings are only GleitzeitBuchung entries; corrections and payouts
        // only affect VerbleibenderAnspruch.
        var gleitzeit = Buchungen(gleitzeitBuchung, imJahr);
        var uebertragVorjahr = (decimal)(personal?.PersUeberstundenVorjahr ?? 0);
        // Example: carry-over 10, SollIstDifferenz 4, corrections 2 and payouts 3 up to the
        // reference day give 10 - 4 + 2 - 3 = 5.
        zeitkonto.Gleitzeit = new DtoGleitzeit
        {
            UebertragVorjahr = uebertragVorjahr,
            GebuchtBisHeute = gleitzeit.Where(b => b.Datum < datum.Date.AddDays(1)).Sum(b => b.IstStunden),
            GebuchtBisJahresende = gleitzeit.Sum(b => b.IstStunden),
            VerbleibenderAnspruch = uebertragVorjahr - zeitkonto.SollIstDifferenz
                                    + Buchungen(gleitzeitKorrektur, bisStichtag).Sum(b => b.IstStunden)
                                    - Buchungen(gleitzeitAuszahlung, bisStichtag).Sum(b => b.IstStunden),
            Buchungen = gleitzeit
        };

        return zeitkonto;
    }

    /// <summary>
    /// The three flexitime flags share one entry type. Any other flag, including
    /// EingerechneteStunden and null, becomes Sonstiges.
    /// </summary>
    private static ZeitkontoEintragArt EintragArt(VerarbeitungsMerker? merker) => merker switch
    {
        VerarbeitungsMerker.Urlaub => ZeitkontoEintragArt.Urlaub,
        VerarbeitungsMerker.Krankheit => ZeitkontoEintragArt.Krank,
        VerarbeitungsMerker.Schule => ZeitkontoEintragArt.Schule,
        VerarbeitungsMerker.GleitzeitBuchung or VerarbeitungsMerker.GleitzeitKorrektur or VerarbeitungsMerker.GleitzeitAuszahlung => ZeitkontoEintragArt.Gleitzeit,
        _ => ZeitkontoEintragArt.Sonstiges
    };
}
