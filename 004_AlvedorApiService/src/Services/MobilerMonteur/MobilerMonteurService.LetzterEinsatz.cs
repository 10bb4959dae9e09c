/*
 * Fills each passed order's LetzterEinsatz with the latest other appointment at the same delivery
 * address. Journal rows are read by address, their staff is read for the two person types, names
 * and numbers are resolved through the personal helper, and the DTOs are changed in place.
 */
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        public async Task PatchLetzterEinsatzAsync(IEnumerable<DtoMobilerMonteurAuftragInfo> auftraege)
        {
            // Materialized once because the list is enumerated several times below.
            var auftragListe = auftraege.ToList();
            _logger.LogTrace("{Method} ({auftraege})", nameof(PatchLetzterEinsatzAsync), auftragListe.Select(a => a.MontageauftragNummer));
            var lieferadressen = auftragListe.Select(a => a.Adresskuerzel).Distinct();
            // The orders' own appointments are excluded so an order never reports its current
            // appointment as its last one.
            var aktuelleTerminIds = auftragListe.Where(a => a.Termin != null).Select(a => a.Termin.TerminId).Distinct().ToList();

            var letztenEinsatzAuftraege = await _ctx.MontJourn
                .Where(m => lieferadressen.Contains(m.AdrNrGes))
                .Where(m => m.TerminId != null && !aktuelleTerminIds.Contains(m.TerminId.Value))
                .Where(m => m.MontStrgTermin.TerminVon != null)
                .Select(m => new { m.AdrNrGes, m.MontStrgTermin.TerminVon, m.TerminId })
                .ToListAsync();

            var terminIds = letztenEinsatzAuftraege.Select(t => t.TerminId).Distinct();

            var terminPersonal = await _ctx.MontStrgPers
                .Where(p => terminIds.Contains(p.TerminId))
                .Where(p => p.PersArt == Persart.VKBERATER || p.PersArt == Persart.MONTAGEDIENST)
                .Select(p => new { p.TerminId, p.PersArt, p.PersNr })
                .ToListAsync();

            // int.Parse throws if a fitter's PersNr is not numeric.
            var mitarbeiter = await _personalHelper.GetBenutzerkuerzelAsync(terminPersonal.Where(p => p.PersArt == Persart.MONTAGEDIENST).Select(p => int.Parse(p.PersNr)));
            // The ADMIN entry is skipped here, so in the loop it gets PersNr 0 through
            // TryGetValue.
            var vkBerater = await _personalHelper.GetPersonalnummerAsync(terminPersonal.Where(p => p.PersArt == Persart.VKBERATER && p.PersNr != "ADMIN").Select(p => p.PersNr));

            foreach (var auftrag in auftragListe)
            {
                // MaxBy keeps the row with the latest TerminVon and gives null when the address
                // has no rows.
                var einsatz = letztenEinsatzAuftraege.Where(a => a.AdrNrGes == auftrag.Adresskuerzel).MaxBy(a => a.TerminVon);

                if (einsatz is not null && einsatz.TerminVon.HasValue)
                {
                    // When an appointment has several staff rows, whichever row comes first is
                    // used.
                    var personal = terminPersonal.FirstOrDefault(p => p.TerminId == einsatz.TerminId);

                    // Without staff the order's LetzterEinsatz is left unchanged.
                    if (personal != null)
                    {
                        auftrag.LetzterEinsatz = new DtoLetzterEinsatz { Datum = einsatz.TerminVon.Value };
                        if (personal.PersArt == Persart.VKBERATER)
                        {
                            // For a consultant the name is the raw PersNr string, and the number
                            // falls back to 0 when the helper has no match.
                            auftrag.LetzterEinsatz.MonteurName = personal.PersNr;
                            auftrag.LetzterEinsatz.PersNr = vkBerater.TryGetValue(personal.PersNr, out var persnr) ? persnr : 0;
                        }
                        else
                        {
                            auftrag.LetzterEinsatz.PersNr = int.Parse(personal.PersNr);
                            // An empty name is used when the helper returned no entry for this
                            // number.
                            auftrag.LetzterEinsatz.MonteurName = mitarbeiter.ContainsKey(int.Parse(personal.PersNr)) ? mitarbeiter[int.Parse(personal.PersNr)] : string.Empty;
                        }
                    }
                }
            }
        }
    }
}
