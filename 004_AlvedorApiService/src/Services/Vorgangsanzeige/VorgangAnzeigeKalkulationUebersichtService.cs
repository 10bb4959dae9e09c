/*
 * Builds a cost summary (material, raw material, accessories, wages and working time) for one
 * process number from either project or Regie positions. Both public methods follow the same path.
 * They read a fixed-width settings string and take two rates from it. One aggregate query sums the
 * qualifying positions. A second query adds surcharge-position times valued at the same rates. The
 * project variant also counts positions of commissioned supplements. The Regie variant only uses
 * base positions and folds accessories into material.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Projekt;
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Regie;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    /// <summary>
    /// Holds no state between calls beyond the injected logger and data context, so each call
    /// queries the database afresh.
    /// </summary>
    internal class VorgangAnzeigeKalkulationUebersichtService : IVorgangAnzeigeKalkulationUebersichtService
    {
        private readonly ILogger<VorgangAnzeigeKalkulationUebersichtService> _logger;
        /// <summary>
        /// Data context shared by every query in both methods.
        /// </summary>
        private readonly IAlvedorContext _ctx;

        public VorgangAnzeigeKalkulationUebersichtService(ILogger<VorgangAnzeigeKalkulationUebersichtService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx = ctx;
        }

        /// <summary>
        /// Returns an empty DtoKalkulationUebersichtProjekt when no position qualifies; otherwise
        /// sales values come straight from the positions and the purchase wage is computed from
        /// working time and the parsed rates.
        /// </summary>
        public async Task<DtoKalkulationUebersicht> LoadProjektUebersichtAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadProjektUebersichtAsync), vorgangNr);

            // Supplement numbers with commissioned status; positions tagged with any other
            // supplement number are excluded below. An empty array makes the Contains test false,
            // leaving only base positions.
            var beauftragteNachtragsNummern = await _ctx.ProjektNachtrag.TagWith("Beauftragte Nachtraege")
                .Where(n => n.ProjNr == vorgangNr && n.Status == Model.Values.Projekt.NachtragStatus.Beauftragt)
                .Select(n => n.Nachtrag)
                .ToArrayAsync();

            // Null when the project is missing, which leaves both rates at zero.
            var voreinstellungen = await _ctx.Projekt.TagWith("Voreinstellungen")
                .Where(p => p.ProjNr == vorgangNr)
                .Select(p => p.VerarbVoreinst)
                .FirstOrDefaultAsync();

            decimal zuschlagFremdleistung = 0;
            decimal lohnProStundeBaustelle = 0;
            // Both rates are seven-character fixed-width fields parsed with the current culture,
            // so the decimal separator follows the thread culture; unparsable text yields zero.
            if (!string.IsNullOrEmpty(voreinstellungen))
            {
                // The field at characters 100 to 106 is read only when the string is longer than
                // 107.
                if (voreinstellungen.Length > 107)
                {
                    if (!decimal.TryParse(voreinstellungen.AsSpan(100, 7), out zuschlagFremdleistung))
                    {
                        zuschlagFremdleistung = 0;
                    }
                }
                // The field at characters 142 to 148 is read only when the string is longer than
                // 150.
                if (voreinstellungen.Length > 150)
                {
                    if (!decimal.TryParse(voreinstellungen.Substring(142, 7), out lohnProStundeBaustelle))
                    {
                        lohnProStundeBaustelle = 0;
                    }
                }
            }

            // The P/Z filter tests PosSaSZ == null explicitly because in SQL a null never
            // satisfies != "A". GroupBy on a constant folds all matching rows into one group, so
            // the whole aggregate is one row. Null sums become 0 and money sums are rounded to two
            // places away from zero. Time is divided by 100 for "Arb.Einh", by 60 for "Minuten"
            // and taken as is otherwise, then multiplied by quantity.
            var einrechneteZuschlaemssatzPosRes = await _ctx.Position.TagWith("Positionen")
                .Where(p => p.PosProj == vorgangNr)
                .Where(p => p.PosSaNT == 0 || p.PosSaNT == (double?)null || beauftragteNachtragsNummern.Contains((int)p.PosSaNT))
                .Where(p => (p.PosSaKZ == "P" && (p.PosSaSZ == "N" || p.PosSaSZ == "E"))
                    || (p.PosSaKZ == "Z" && (p.PosSaSZ == null || p.PosSaSZ != "A")))
                .GroupBy(p => true)
                .Select(p => new
                {
                    MaterialVk = Math.Round((decimal?)p.Sum(x => x.PosMatM * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    MaterialEk = Math.Round((decimal?)p.Sum(x => x.PosNMatM * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    RohstoffVk = Math.Round((decimal?)p.Sum(x => x.PosMatZ * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    RohstoffEk = Math.Round((decimal?)p.Sum(x => x.PosNMatZ * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    ZubehoerVk = Math.Round((decimal?)p.Sum(x => x.PosZub * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    ZubehoerEk = Math.Round((decimal?)p.Sum(x => x.PosNZub * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    LohnVk = Math.Round((decimal?)p.Sum(x => x.PosLohn * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    ArbeitszeitBaustelle = (decimal?)p.Sum(x => x.PosAztEh == "Arb.Einh" ? x.PosAZtB / 100 * x.PosMenge
                        : x.PosAztEh == "Minuten" ? x.PosAZtB / 60 * x.PosMenge
                        : x.PosAZtB / 1 * x.PosMenge) ?? 0,
                    ArbeitszeitWerkstatt = (decimal?)p.Sum(x => x.PosAztEh == "Arb.Einh" ? x.PosAZtW / 100 * x.PosMenge
                        : x.PosAztEh == "Minuten" ? x.PosAZtW / 60 * x.PosMenge
                        : x.PosAZtW / 1 * x.PosMenge) ?? 0,
                })
                .FirstOrDefaultAsync();

            // No qualifying rows means no group, so FirstOrDefault yields null.
            if (einrechneteZuschlaemssatzPosRes == null)
            {
                return new DtoKalkulationUebersichtProjekt();
            }

            // Site time is priced with the hourly site wage and workshop time with the other rate,
            // e.g. 10 × 45.50 + 2 × 30 = 515.00.
            var lohnOhneZuschlaege = Math.Round(einrechneteZuschlaemssatzPosRes.ArbeitszeitBaustelle * lohnProStundeBaustelle +
                                  einrechneteZuschlaemssatzPosRes.ArbeitszeitWerkstatt * zuschlagFremdleistung, 2, MidpointRounding.AwayFromZero);

            // Adds surcharge positions that have a measured quantity and an article number sorting
            // after "Z4". Their times are always divided by 60 and are not multiplied by quantity.
            var eingerechneteZuschlaemssatzPosRes = await _ctx.Position.TagWith("Eingerechnete Zuschlaege")
                .Where(p => p.PosProj == vorgangNr)
                .Where(p => p.PosSaNT == 0 || p.PosSaNT == (double?)null || beauftragteNachtragsNummern.Contains((int)p.PosSaNT))
                .Where(p => p.PosSaKZ == "Z" && p.PosSaSZ == null && p.PosAufmMenge > 0)
                .Where(p => p.PosArtNr.CompareTo("Z4") > 0)
                .GroupBy(p => true)
                .Select(p => new
                {
                    ZuschlagBaustelle = p.Sum(x => ((decimal?)x.PosAZtB ?? 0) / 60),
                    ZuschlagWerkstatt = p.Sum(x => ((decimal?)x.PosAZtW ?? 0) / 60),
                })
                .FirstOrDefaultAsync();

            // Each part is rounded separately before being added, e.g. 90 minutes site time at
            // 40.00 adds 1.5 × 40 = 60.00.
            if (eingerechneteZuschlaemssatzPosRes != null)
            {
                lohnOhneZuschlaege += Math.Round(eingerechneteZuschlaemssatzPosRes.ZuschlagBaustelle * lohnProStundeBaustelle, 2, MidpointRounding.AwayFromZero) +
                          Math.Round(eingerechneteZuschlaemssatzPosRes.ZuschlagWerkstatt * zuschlagFremdleistung, 2, MidpointRounding.AwayFromZero);
            }

            // Arbeitszeit is the unrounded sum of the converted site and workshop times.
            return new DtoKalkulationUebersichtProjekt
            {
                Arbeitszeit = einrechneteZuschlaemssatzPosRes.ArbeitszeitBaustelle + einrechneteZuschlaemssatzPosRes.ArbeitszeitWerkstatt,
                Material = new DtoKalkulationInfo { Einkauf = einrechneteZuschlaemssatzPosRes.MaterialEk, Verkauf = einrechneteZuschlaemssatzPosRes.MaterialVk },
                Lohn = new DtoKalkulationInfo { Einkauf = lohnOhneZuschlaege, Verkauf = einrechneteZuschlaemssatzPosRes.LohnVk },
                Rohstoff = new DtoKalkulationInfo { Einkauf = einrechneteZuschlaemssatzPosRes.RohstoffEk, Verkauf = einrechneteZuschlaemssatzPosRes.RohstoffVk },
                Zubehoer = new DtoKalkulationInfo { Einkauf = einrechneteZuschlaemssatzPosRes.ZubehoerEk, Verkauf = einrechneteZuschlaemssatzPosRes.ZubehoerVk },
            };
        }
        /// <summary>
        /// Mirrors LoadProjektUebersichtAsync for Regie records but has no supplement lookup and no
        /// separate accessories block; returns an empty DtoKalkulationUebersichtRegie when no
        /// position qualifies.
        /// </summary>
        public async Task<DtoKalkulationUebersicht> LoadRegieUebersichtAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadRegieUebersichtAsync), vorgangNr);

            // Same fixed-width settings string as the project variant, read from the Regie table.
            var voreinstellungen = await _ctx.Regie.TagWith("Voreinstellungen")
                .Where(p => p.ProjNr == vorgangNr)
                .Select(p => p.VerarbVoreinst)
                .FirstOrDefaultAsync();

            decimal zuschlagFremdleistung = 0;
            decimal lohnProStundeBaustelle = 0;
            // Same field offsets, length checks and culture-dependent parsing as the project
            // variant.
            if (!string.IsNullOrEmpty(voreinstellungen))
            {
                if (voreinstellungen.Length > 107)
                {
                    if (!decimal.TryParse(voreinstellungen.AsSpan(100, 7), out zuschlagFremdleistung))
                    {
                        zuschlagFremdleistung = 0;
                    }
                }
                if (voreinstellungen.Length > 150)
                {
                    if (!decimal.TryParse(voreinstellungen.Substring(142, 7), out lohnProStundeBaustelle))
                    {
                        lohnProStundeBaustelle = 0;
                    }
                }
            }

            // Only base positions count here: PosSaNT must be null or 0. Material combines main
            // material and accessories per row. If either part of a row is null, the whole row
            // contributes 0, and the same applies to a null quantity.
            var einrechneteZuschlaemssatzPosRes = await _ctx.RegiePos.TagWith("Positionen")
                .Where(p => p.PosProj == vorgangNr)
                .Where(p => p.PosSaNT == (double?)null || p.PosSaNT == 0)
                .Where(p => (p.PosSaKZ == "P" && (p.PosSaSZ == "N" || p.PosSaSZ == "E"))
                    || (p.PosSaKZ == "Z" && (p.PosSaSZ == null || p.PosSaSZ != "A")))
                .GroupBy(p => true)
                .Select(p => new
                {
                    MaterialVk = Math.Round(p.Sum(x => ((decimal?)(x.PosMatM + x.PosZub) ?? 0) * ((decimal?)x.PosMenge ?? 0)), 2, MidpointRounding.AwayFromZero),
                    MaterialEk = Math.Round(p.Sum(x => ((decimal?)(x.PosNMatM + x.PosNZub) ?? 0) * ((decimal?)x.PosMenge ?? 0)), 2, MidpointRounding.AwayFromZero),
                    RohstoffVk = Math.Round((decimal?)p.Sum(x => x.PosMatZ * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    RohstoffEk = Math.Round((decimal?)p.Sum(x => x.PosNMatZ * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    LohnVk = Math.Round((decimal?)p.Sum(x => x.PosLohn * x.PosMenge) ?? 0, 2, MidpointRounding.AwayFromZero),
                    ArbeitszeitBaustelle = (decimal?)p.Sum(x => x.PosAztEh == "Arb.Einh" ? x.PosAZtB / 100 * x.PosMenge
                        : x.PosAztEh == "Minuten" ? x.PosAZtB / 60 * x.PosMenge
                        : x.PosAZtB / 1 * x.PosMenge) ?? 0,
                    ArbeitszeitWerkstatt = (decimal?)p.Sum(x => x.PosAztEh == "Arb.Einh" ? x.PosAZtW / 100 * x.PosMenge
                        : x.PosAztEh == "Minuten" ? x.PosAZtW / 60 * x.PosMenge
                        : x.PosAZtW / 1 * x.PosMenge) ?? 0,
                })
                .FirstOrDefaultAsync();


            // Null when no position matches, since the constant grouping then produces no group.
            if (einrechneteZuschlaemssatzPosRes == null)
            {
                return new DtoKalkulationUebersichtRegie();
            }

            // Same wage formula as the project variant: site time at the site hourly wage plus
            // workshop time at the other parsed rate.
            var lohnOhneZuschlaege = Math.Round(einrechneteZuschlaemssatzPosRes.ArbeitszeitBaustelle * lohnProStundeBaustelle +
                                      einrechneteZuschlaemssatzPosRes.ArbeitszeitWerkstatt * zuschlagFremdleistung, 2, MidpointRounding.AwayFromZero);

            // Same surcharge criteria as the project query, restricted to base positions.
            var eingerechneteZuschlaemssatzPosRes = await _ctx.RegiePos.TagWith("Eingerechnete Zuschlaege")
                .Where(p => p.PosProj == vorgangNr)
                .Where(p => p.PosSaNT == (double?)null || p.PosSaNT == 0)
                .Where(p => p.PosSaKZ == "Z" && p.PosSaSZ == null && p.PosAufmMenge > 0)
                .Where(p => p.PosArtNr.CompareTo("Z4") > 0)
                .GroupBy(p => true)
                .Select(p => new
                {
                    ZuschlagBaustelle = p.Sum(x => ((decimal?)x.PosAZtB ?? 0) / 60),
                    ZuschlagWerkstatt = p.Sum(x => ((decimal?)x.PosAZtW ?? 0) / 60),
                })
                .FirstOrDefaultAsync();

            if (eingerechneteZuschlaemssatzPosRes != null)
            {
                lohnOhneZuschlaege += Math.Round(eingerechneteZuschlaemssatzPosRes.ZuschlagBaustelle * lohnProStundeBaustelle, 2, MidpointRounding.AwayFromZero) +
                          Math.Round(eingerechneteZuschlaemssatzPosRes.ZuschlagWerkstatt * zuschlagFremdleistung, 2, MidpointRounding.AwayFromZero);
            }

            // Zubehoer is not set because accessories are already contained in Material.
            return new DtoKalkulationUebersichtRegie
            {
                Arbeitszeit = einrechneteZuschlaemssatzPosRes.ArbeitszeitBaustelle + einrechneteZuschlaemssatzPosRes.ArbeitszeitWerkstatt,
                Material = new DtoKalkulationInfo { Einkauf = einrechneteZuschlaemssatzPosRes.MaterialEk, Verkauf = einrechneteZuschlaemssatzPosRes.MaterialVk },
                Lohn = new DtoKalkulationInfo { Einkauf = lohnOhneZuschlaege, Verkauf = einrechneteZuschlaemssatzPosRes.LohnVk },
                Rohstoff = new DtoKalkulationInfo { Einkauf = einrechneteZuschlaemssatzPosRes.RohstoffEk, Verkauf = einrechneteZuschlaemssatzPosRes.RohstoffVk }
            };
        }
    }
}
