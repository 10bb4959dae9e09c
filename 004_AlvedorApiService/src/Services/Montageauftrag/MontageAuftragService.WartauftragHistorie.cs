/*
 * Fills the print DTO with the appointment history of a maintenance unit. It loads every
 * appointment whose TypNr equals the DTO's WartungsanlagenNr and sets aside the latest dated one.
 * Each remaining appointment becomes one history line. The latest one is loaded through the
 * appointment service as the DTO's current appointment, but only if the DTO has none yet.
 */
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService
    {
        public async Task SetWartauftragHistorieAsync(Dto.Montageauftrag.DtoMontageauftragDruckInfos montageauftragDruckInfos)
        {
            _logger.LogTrace("{Method} ({montageauftragDruckInfos})", "SetWartauftragHistorieAsync", montageauftragDruckInfos);

            // Only the five columns used below are read, and the query runs once into a list that
            // is then changed in memory.
            var termine = await _ctx.MontStrgTermine.Where(m => m.TypNr == montageauftragDruckInfos.WartungsanlagenNr)
                                                    .Select(m => new
                                                    {
                                                        m.TerminId
                                                        , m.WartTerminNr
                                                        , m.TerminVon
                                                        , m.Kurzbezeichnung
                                                        , m.CreateDate
                                                    })
                                                    .OrderByDescending(m => m.TerminVon)
                                                    .ToListAsync();

            // -1 marks that no dated appointment was found, so the later load is skipped.
            int terminId = -1;
            if (termine.Any())
            {
                // The sort is repeated in memory so that appointments without TerminVon are
                // excluded from the choice. Example: appointments A (March), B (February) and C
                // (no date) give A; B and C stay in the list.
                var terminDesc = termine.Where(t => t.TerminVon.HasValue)
                                        .OrderByDescending(t => t.TerminVon)
                                        .FirstOrDefault();
                if (terminDesc != null)
                {
                    terminId = terminDesc.TerminId;
                    // The chosen appointment is removed so that it appears as the current
                    // appointment and not as a history line.
                    termine.Remove(terminDesc);
                }
            }

            foreach (var termin in termine)
            {
                // Each line holds seven pipe-separated fields ending in CRLF, with a constant 0 as
                // the fourth field. A missing TerminVon leaves the first field empty. Lines are
                // appended, so existing text in AuftragHistorie is kept.
                montageauftragDruckInfos.AuftragHistorie += $"{termin.TerminVon?.ToShortDateString()}|"
                                                          + $"{montageauftragDruckInfos.Hauptmonteur}|"
                                                          + $"{termin.Kurzbezeichnung}|"
                                                          + $"0|"
                                                          + $"{montageauftragDruckInfos.KategorieId}|"
                                                          + $"{termin.CreateDate}|"
                                                          + $"{termin.WartTerminNr}" + "\r\n";
            }

            // An appointment that the caller has already set is not overwritten, and dates and id
            // are copied only from the appointment loaded here.
            if (montageauftragDruckInfos.MontStrgTermin == null && terminId >= 0)
            {
                montageauftragDruckInfos.MontStrgTermin = await _terminService.LoadTerminByIdAsync(terminId);
                montageauftragDruckInfos.TerminVon = montageauftragDruckInfos.MontStrgTermin.TerminVon;
                montageauftragDruckInfos.TerminBis = montageauftragDruckInfos.MontStrgTermin.TerminBis;
                montageauftragDruckInfos.TerminId = montageauftragDruckInfos.MontStrgTermin.TerminId;
            }
        }
    }
}
