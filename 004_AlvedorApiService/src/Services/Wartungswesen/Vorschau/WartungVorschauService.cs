/*
 * Builds, stores and serves a twelve-month maintenance preview for each installation.
 * BuildVorschauAsync empties the preview tables and loads every WartungAnlage with its contracts.
 * For each installation it computes per-month amounts, planned hours and order counts from
 * RegieWartung orders, WartungIntervalle and contracts, then saves the results as WartungVorschau
 * rows with WartungVorschauMonat children. LoadVorschauAsync checks read access and filters the
 * stored previews by the selection. It then clamps the requested range, attaches the month rows in
 * batches and drops installations whose months are all zero. LoadVorschauAsync only returns what
 * the most recent BuildVorschauAsync run stored.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.Vorschau;

/// <summary>
/// The injected context is shared by every method here, so BuildVorschauAsync detaching its entries
/// at the end affects what the context still tracks afterwards.
/// </summary>
internal class WartungVorschauService(ILogger<WartungVorschauService> logger, IRechtService rechtService, IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory) : IWartungVorschauService
{
    #region IWartungVorschauService Members

    /// <summary>
    /// An order position adds to an order's Betrag only when PosSaKZ is "P" and PosSaSZ is "N", or
    /// when both are null.
    /// </summary>
    private const string PositionKennzeichen = "P";
    private const string NormalPositionKennzeichen = "N";
    /// <summary>
    /// A requested range longer than this many days is cut back to twelve whole months starting at
    /// AuswertungVon.
    /// </summary>
    private const double MaxTage = 360;

    /// <summary>
    /// Reads previews stored by BuildVorschauAsync rather than computing them, so results reflect
    /// the state at the last build.
    /// </summary>
    public async Task<IEnumerable<DtoWartungVorschau>> LoadVorschauAsync(DtoWartungVorschauSelektion selektion)
    {
        logger.LogTrace("{Method} ({@selektion})", nameof(LoadVorschauAsync), selektion);
        // The access check runs before any query or mapping is set up.
        await rechtService.EnsureZugriffAsync(Recht.wartung_vorschau, RechtLevel.Lesen);

        // mapping
        var loader = mapperConfigurationFactory.Create(cfg =>
        {
            // Monate is ignored in the projection because it is filled afterwards from separately
            // loaded month rows.
            cfg.CreateMap<WartungVorschau, DtoWartungVorschau>()
               .ForMember(d => d.Monate, opt => opt.Ignore());

            // Month and year come from the stored Datum, so a Datum in March maps to Monat 3 with
            // that Datum's year.
            cfg.CreateMap<WartungVorschauMonat, DtoWartungVorschauMonat>()
                .ForMember(d => d.Monat, opt => opt.MapFrom(m => m.Datum.Month))
                .ForMember(d => d.Jahr, opt => opt.MapFrom(m => m.Datum.Year));
        });

        // Each filter is bypassed when its selection field is null or empty, so an empty selection
        // returns every stored preview.
        var anlagen = await ctx.WartungVorschau.Where(w =>
                selektion.AbteilungNr == null || w.AbteilungNr == selektion.AbteilungNr)
            .Where(w => String.IsNullOrEmpty(selektion.Brennstoffart) || w.Brennstoffart == selektion.Brennstoffart)
            .Where(w => String.IsNullOrEmpty(selektion.MonteurName) || w.Monteur == selektion.MonteurName)
            .Where(w => String.IsNullOrEmpty(selektion.Selekt) || w.Selekt == selektion.Selekt)
            .Where(w => String.IsNullOrEmpty(selektion.AdresskuerzelRechnung) ||
                        w.AdresskuerzelRechnung == selektion.AdresskuerzelRechnung)
            .ProjectTo<DtoWartungVorschau>(loader)
            .ToListAsync();

        var anlagenNr = anlagen.Select(a => a.AnlageNr).ToList();
        // The first day of the current month is the earliest allowed start.
        var aktuellerMonat = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        // A start before the current month is raised to it; this writes back into the caller's
        // selection object.
        if (selektion.AuswertungVon <= aktuellerMonat)
        {
            selektion.AuswertungVon = aktuellerMonat;
        }

        // Example: Von on the first of a month and Bis 400 days later gives more than 360, so Bis
        // becomes Von plus 11 months, which the month-end widening below turns into twelve whole
        // months.
        if ((selektion.AuswertungBis - selektion.AuswertungVon).TotalDays > MaxTage)
        {
            selektion.AuswertungBis = selektion.AuswertungVon.AddMonths(11);
        }

        // Whole months are used: Von moves to day 1 and Bis to the last day of its month, for
        // instance the 29th for February in a leap year.
        var datumVon = new DateTime(selektion.AuswertungVon.Year, selektion.AuswertungVon.Month, 1);
        var datumBis = new DateTime(selektion.AuswertungBis.Year, selektion.AuswertungBis.Month,
            DateTime.DaysInMonth(selektion.AuswertungBis.Year, selektion.AuswertungBis.Month));

        // Batches of 1000 installation numbers keep the list passed to each Contains query
        // bounded; with no installations the loop does not run and an empty result is returned.
        foreach (var batch in anlagenNr.Batch(1000)) // nicht zu viele args für ctx
        {
            // Ordering by date keeps each installation's Monate in chronological order.
            var monatsWerte = await ctx.WartungVorschauMonat
                .Where(a => batch.Contains(a.AnlageNr))
                .Where(m => m.Datum >= datumVon && m.Datum <= datumBis)
                .OrderBy(m => m.Datum)
                .ProjectTo<DtoWartungVorschauMonat>(loader).ToListAsync();

            foreach (var anlage in anlagen.Where(v => batch.Contains(v.AnlageNr)))
            {
                // Every installation falls into exactly one batch, so each one gets Monate
                // assigned, possibly empty; the Where is deferred over this batch's own list.
                anlage.Monate = monatsWerte.Where(m => m.AnlageNr == anlage.AnlageNr);
            }
        }

        // Only installations with at least one month carrying a non-zero amount, hour or count are
        // returned; installations without month rows are dropped because Any on an empty sequence
        // is false.
        return anlagen.Where(v => v.Monate.Any(m => m.Betrag != decimal.Zero || m.Planstunden != decimal.Zero ||
                                                    m.Offen != 0 || m.Erledigt != 0 || m.Geplant != 0));
    }

    #endregion

    /// <summary>
    /// Rebuilds the whole preview table for every installation over the current month and the
    /// eleven following months.
    /// </summary>
    public async Task BuildVorschauAsync()
    {
        logger.LogTrace("{Method}()", nameof(BuildVorschauAsync));

        // The table is emptied first so that the rebuild does not add duplicate rows next to
        // earlier ones.
        await ctx.TruncateWartungVorschauAsync();
        var alleAngesprochenenAnlagen = await LoadAngesprocheneAnlagenAsync();

        // The counter starts at 1 and is incremented before each Add, so the first intermediate
        // save follows the 99th installation and later ones follow every further 100.
        var counter = 1;

        var aktuellerMonat = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        foreach (var angesprocheneAnlage in alleAngesprochenenAnlagen)
        {
            // Current month through eleven months later gives twelve month entries per
            // installation.
            var vorschauAnlage = await CalculateVorschauAsync(angesprocheneAnlage, aktuellerMonat, aktuellerMonat.AddMonths(11));
            var monate = vorschauAnlage.Monate.ToList();

            var vorschau = new WartungVorschau
            {
                AnlageNr = vorschauAnlage.AnlageNr,
                AbteilungNr = vorschauAnlage.AbteilungNr,
                AdresskuerzelAnlage = vorschauAnlage.AdresskuerzelAnlage,
                AdresskuerzelRechnung = vorschauAnlage.AdresskuerzelRechnung,
                Bezeichnung = vorschauAnlage.Bezeichnung,
                Brennstoffart = vorschauAnlage.Brennstoffart,
                // die Selektion der Vorschau filtert auch nach Monteur und Selekt
                Monteur = vorschauAnlage.Monteur,
                Selekt = vorschauAnlage.Selekt
            };
            foreach (var monat in monate)
            {
                // Datum is stored as the first of the month, matching the day-1-to-month-end range
                // that LoadVorschauAsync filters on.
                vorschau.Monate.Add(new WartungVorschauMonat
                {
                    Datum = new DateTime(monat.Jahr, monat.Monat, 1),
                    Betrag = monat.Betrag,
                    Erledigt = monat.Erledigt,
                    Geplant = monat.Geplant,
                    Offen = monat.Offen,
                    PlanStunden = monat.Planstunden
                });
            }

            counter++;
            // Vorschau anlegen, ungetrackte Entities verhaunen den context
            ctx.WartungVorschau.Add(vorschau);
            if (counter % 100 == 0)
            {
                await ctx.SaveChangesAsync();
            }
        }
        // This final save writes the entities added since the last intermediate save.
        await ctx.SaveChangesAsync();
        // Detaching every tracked entry, including the installations loaded with their contracts,
        // leaves the shared context without them for any later work.
        ctx.ChangeTracker.Entries()
            .Where(e => e.State != EntityState.Detached)
            .ToList()
            .ForEach(entry => entry.State = EntityState.Detached);
    }

    private Task<List<WartungAnlage>> LoadAngesprocheneAnlagenAsync()
    {
        logger.LogTrace("{Method}()", nameof(LoadAngesprocheneAnlagenAsync));

        // Contracts are included because CalculateBetragAsync reads anlage.Vertraege in memory for
        // every month.
        return ctx.WartungAnlagen.Include(w => w.Vertraege).ToListAsync();
    }

    /// <summary>
    /// Loads the installation's orders and maintenance intervals once, then reuses those lists to
    /// compute every month in the range.
    /// </summary>
    private async Task<DtoWartungVorschau> CalculateVorschauAsync(WartungAnlage anlage, DateTime auswertungVon, DateTime auswertungBis)
    {
        logger.LogTrace("{Method} ({anlage}, {auswertungVon}, {auswertungBis})", nameof(CalculateVorschauAsync),
            anlage.AnlagenNr, auswertungVon, auswertungBis);

        // nur für ganze monate
        var datumVon = new DateTime(auswertungVon.Year, auswertungVon.Month, 1);
        var datumBis = new DateTime(auswertungBis.Year, auswertungBis.Month, DateTime.DaysInMonth(auswertungBis.Year, auswertungBis.Month));

        var vorschau = new DtoWartungVorschau
        {
            AnlageNr = anlage.AnlagenNr,
            Bezeichnung = anlage.Bezeichnung,
            AdresskuerzelAnlage = anlage.AdresseAnlageKuerzel,
            AdresskuerzelRechnung = anlage.AdresseRechnungKuerzel,
            Brennstoffart = anlage.Brennstoffart,
            Monteur = anlage.Monteur,
            Selekt = anlage.Selekt,
            AbteilungNr = anlage.Abteilungsnummer,
        };

        // geplante Aufträge ermitteln
        var auftraege = await ctx.RegieWartung
            .Where(r => (int)r.Anlagenart == (int)Anlagenart.Anlage && r.Anlagennummer == anlage.AnlagenNr)
            .Where(r => r.IntervallAusfuehrungDatum != null)
            .Select(r => new DtoWartungVorschauAuftrag
            {
                AuftragStatus = r.AuftragStatus,
                Herkunft = r.Herkunft,
                AusfuehrungDatum = r.IntervallAusfuehrungDatum,
                Betrag = r.Positionen
                    .Where(p => (p.PosSaKZ == PositionKennzeichen && p.PosSaSZ == NormalPositionKennzeichen) ||
                                (p.PosSaKZ == null && p.PosSaSZ == null))
                    .Sum(p => p.PosGP ?? 0),
                PlanStunden = r.PlanStunden
            })
            .ToListAsync();

        // anstehende Wartungstermine ermitteln
        var termine = await ctx.WartungIntervalle
            .Where(i => i.AnlagenNummer == anlage.AnlagenNr)
            .Where(i =>
                // ein Intervall:
                (i.IntervallArt == IntervallArt.EinIntervall && i.WartungsJahr != 0 && i.MonatKw >= 1 &&
                 i.MonatKw <= 12) ||
                // alle x Monate
                (i.IntervallArt == IntervallArt.MonatIntervall && i.Interval != 0 &&
                 i.Interval <= 12) ||
                // x Wochen
                (i.IntervallArt == IntervallArt.WochenIntervall && i.Interval != 0 &&
                 i.Interval <= 12))
            .Select(i => new DtoWartungVorschauTermin
            {
                MonatKw = i.MonatKw,
                WartungsJahr = i.WartungsJahr,
                Interval = i.Interval,
                IntervallArt = i.IntervallArt,
                VertragspositionenVorhanden = i.IntervalleVertragsPostionen.Any(),
                Planstunden = i.Planstunden,
                Positionen = i.IntervalleVertragsPostionen.Select(p => p.Poskey)
            })
            .ToListAsync();

        // One entry is produced per calendar month from datumVon to datumBis inclusive.
        var monatsWerte = new List<DtoWartungVorschauMonat>();
        var monatDatum = datumVon;
        // monatDatum stays on day 1 while datumBis is the last day of the final month, so the
        // final month is still included.
        while (monatDatum <= datumBis)
        {
            var monatsWerte01 = await CalculateVorschauMonatAsync(monatDatum, anlage, auftraege, termine);
            monatsWerte.Add(monatsWerte01);

            monatDatum = monatDatum.AddMonths(1);
        }

        vorschau.Monate = monatsWerte;

        return vorschau;
    }

    /// <summary>
    /// Each month combines the amount, planned hours and three counts derived from the same order
    /// and interval lists.
    /// </summary>
    private async Task<DtoWartungVorschauMonat> CalculateVorschauMonatAsync(DateTime monatDatum, WartungAnlage anlage,
        IReadOnlyCollection<DtoWartungVorschauAuftrag> auftraege, IReadOnlyCollection<DtoWartungVorschauTermin> termine)
    {
        logger.LogTrace("{Method} ({monatDatum}, {anlage}, {auftraege}, {termine})",
            nameof(CalculateVorschauMonatAsync),
            monatDatum, anlage.AnlagenNr, auftraege.Select(a => new { a.AusfuehrungDatum, a.AuftragStatus }),
            termine.Select(t => new { t.IntervallArt, t.MonatKw, t.WartungsJahr }));

        // Geplant adds the intervals matching by month to those matching by calendar week.
        // Erledigt counts orders in the month with status Beendet or Barverrechnet, and Offen
        // counts those with NichtErledigt.
        var vorschauMonat = new DtoWartungVorschauMonat
        {
            Monat = monatDatum.Month,
            Jahr = monatDatum.Year,
            Betrag = await CalculateBetragAsync(monatDatum, anlage, auftraege, termine),
            Planstunden = CalculatePlanstunden(monatDatum, auftraege, termine),
            // Anzahl geplante Aufträge 
            Geplant = termine.Count(t => t.BestimmeMonatsTerminInMonat(monatDatum)) +
                      termine.Count(t => t.BestimmeMonatsTerminInKalenderwoche(monatDatum)),
            // Anzahl erledigte Aufträge
            Erledigt = auftraege.Where(a => a.AuftragInMonat(monatDatum))
                .Count(a => a.AuftragStatus == RegieHauptStatus.Beendet || a.AuftragStatus == RegieHauptStatus.Barverrechnet),
            // Anzahl offene (nicht erledigte) Aufträge
            Offen = auftraege.Where(a => a.AuftragInMonat(monatDatum))
                .Count(a => a.AuftragStatus == RegieHauptStatus.NichtErledigt)
        };

        return vorschauMonat;
    }

    /// <summary>
    /// Betrag adds three parts: contract amounts, amounts of orders in the month and prices of
    /// contract positions linked to intervals due that month. A contract counts only if it is
    /// deferred, not billed by work done and active in the month, and its Rechnungsmonat is
    /// non-zero. The month must also be its billing month, any month for monthly billing, or a
    /// month offset by multiples of 2, 3 or 6 for bimonthly, quarterly or half-yearly billing.
    /// Example: quarterly with Rechnungsmonat 2 counts in months 2, 5, 8 and 11. A null sum becomes
    /// 0.
    /// </summary>
    private async Task<decimal> CalculateBetragAsync(DateTime monatDatum, WartungAnlage anlage,
        IReadOnlyCollection<DtoWartungVorschauAuftrag> auftraege, IReadOnlyCollection<DtoWartungVorschauTermin> termine)
    {
        logger.LogTrace("{Method} ({monatDatum}, {anlage}, {auftraege}, {termine})", nameof(CalculateBetragAsync),
            monatDatum,
            anlage.AnlagenNr, auftraege.Select(a => new { a.AusfuehrungDatum, a.Betrag }),
            termine.Select(t => new { t.IntervallArt, t.MonatKw, t.WartungsJahr }));

        // Beträge aus zurückgestellten (und nicht nachträglich abgerechneten) Verträgen
        var betrag = anlage.Vertraege
                         .Where(v => v.VertragZurueck == true)
                         .Where(v => v.AbrechnungNachErbrachterLeistung == false)
                         .Where(v => v.Beginn <= monatDatum && (v.Ende == null || v.Ende >= monatDatum))
                         .Where(v => v.Rechnungsmonat != 0 &&
                                     (v.Rechnungsmonat == monatDatum.Month ||
                                      v.Rechnungszyklus == Wartungsvertragsrechnungsturnus.Monatlich ||
                                      (v.Rechnungszyklus == Wartungsvertragsrechnungsturnus.Zweimonatlich &&
                                       (v.Rechnungsmonat - 10 == monatDatum.Month ||
                                        v.Rechnungsmonat - 8 == monatDatum.Month ||
                                        v.Rechnungsmonat - 6 == monatDatum.Month ||
                                        v.Rechnungsmonat - 4 == monatDatum.Month ||
                                        v.Rechnungsmonat - 2 == monatDatum.Month ||
                                        v.Rechnungsmonat + 2 == monatDatum.Month ||
                                        v.Rechnungsmonat + 4 == monatDatum.Month ||
                                        v.Rechnungsmonat + 6 == monatDatum.Month ||
                                        v.Rechnungsmonat + 8 == monatDatum.Month ||
                                        v.Rechnungsmonat + 10 == monatDatum.Month)) ||
                                      ((v.Rechnungszyklus == Wartungsvertragsrechnungsturnus.Quartalweise &&
                                        (v.Rechnungsmonat - 9 == monatDatum.Month ||
                                         v.Rechnungsmonat - 6 == monatDatum.Month ||
                                         v.Rechnungsmonat - 3 == monatDatum.Month ||
                                         v.Rechnungsmonat + 3 == monatDatum.Month ||
                                         v.Rechnungsmonat + 6 == monatDatum.Month ||
                                         v.Rechnungsmonat + 9 == monatDatum.Month))) ||
                                      ((v.Rechnungszyklus == Wartungsvertragsrechnungsturnus.Halbjaehrlich &&
                                        (v.Rechnungsmonat - 6 == monatDatum.Month ||
                                         v.Rechnungsmonat + 6 == monatDatum.Month))))
                         )
                         .Sum(v => v.Betrag) ?? 0;

        // + Beträge von geplanten Aufträgen im Monat
        betrag = betrag + (decimal)(auftraege.Where(a => a.AuftragInMonat(monatDatum))
                     .Sum(a => a.Betrag) ?? 0);

        // Keys from intervals matching by month and by calendar week are collected together, and
        // Distinct later ensures a position is priced once even when both match.
        var poskeys = new List<string>();
        // + Beträge aus Vertragspositionen geplanter Termine im Monat
        poskeys.AddRange(termine.Where(t => t.BestimmeMonatsTerminInMonat(monatDatum))
            .Where(t => t.VertragspositionenVorhanden)
            .SelectMany(t => t.Positionen));
        // + Beträge aus Vertragspositionen geplanter Termine in der Kalenderwoche
        poskeys.AddRange(termine.Where(t => t.BestimmeMonatsTerminInKalenderwoche(monatDatum))
            .Where(t => t.VertragspositionenVorhanden)
            .SelectMany(t => t.Positionen));

        // The database query is skipped when no interval with contract positions falls in this
        // month.
        if (poskeys.Count > 0)
        {
            betrag += await CalculatePositionenAsync(poskeys.Distinct());
        }

        return betrag;
    }

    /// <summary>
    /// Sums PosGP over all RegiePos rows whose key is in the list, counting a missing PosGP as 0,
    /// and converts the result to decimal for the caller.
    /// </summary>
    private async Task<decimal> CalculatePositionenAsync(IEnumerable<string> poskeys)
    {
        logger.LogTrace("{Method} ({posKeys})", nameof(CalculatePositionenAsync), poskeys);
        var betrag = await ctx.RegiePos
          .Where(p => poskeys.Contains(p.PosKey))
          .SumAsync(p => p.PosGP ?? 0);

        return (decimal) betrag;
    }

    /// <summary>
    /// Planned hours add three parts: orders in the month whose status is below Beendet, intervals
    /// due in the month, and intervals due in a calendar week of the month. A null order sum
    /// becomes 0.
    /// </summary>
    private decimal CalculatePlanstunden(DateTime monatDatum, IReadOnlyCollection<DtoWartungVorschauAuftrag> auftraege,
        IReadOnlyCollection<DtoWartungVorschauTermin> termine)
    {
        logger.LogTrace("{Method} ({monatDatum}, {auftraege}, {termine})", nameof(CalculatePlanstunden), monatDatum,
            auftraege.Select(a => new { a.AusfuehrungDatum, a.AuftragStatus }),
            termine.Select(t => new { t.IntervallArt, t.MonatKw, t.WartungsJahr }));

        // geplante (noch nicht erledigte) Aufträge
        decimal planstunden = auftraege.Where(a => a.AuftragInMonat(monatDatum))
            .Where(a => a.AuftragStatus < RegieHauptStatus.Beendet)
            .Sum(r => r.PlanStunden) ?? 0;

        // + geplanter Wartungstermin im Monat
        planstunden += termine.Where(t => t.BestimmeMonatsTerminInMonat(monatDatum))
            .Sum(t => t.Planstunden);

        return planstunden +
               // + geplanter Wartungstermin in der Kalenderwoche
               termine.Where(t => t.BestimmeMonatsTerminInKalenderwoche(monatDatum))
                   .Sum(t => t.Planstunden);
    }
}
