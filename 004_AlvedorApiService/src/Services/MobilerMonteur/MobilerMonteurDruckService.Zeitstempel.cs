/*
 * Fills the order-acceptance, completion, fitter-signature and customer-signature timestamps of a
 * Montageauftrag DTO from its mobile log. One grouped query loads the newest Zeitpunkt for each
 * matching log text, and the loop then copies each entry onto the DTO field it belongs to.
 */
using ICSharpCode.SharpZipLib.Zip;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
{
    /// <summary>
    /// Changes the passed DTO in place, and a field whose log entry is absent keeps its previous
    /// value.
    /// </summary>
    private async Task PatchZeitstempelAsync(DtoMontageauftrag montageauftrag)
    {
        Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchZeitstempelAsync), montageauftrag.Montageauftragsnummer);

        var keys = new[]{"Auftrag an mobiles Gerät übertragen", "Auftrag am mobilen Gerät angelegt", "Auftrag abgeschlossen"};
        // Grouping uses the full entry text, so each distinct text becomes one dictionary key
        // holding its latest Zeitpunkt. Signature entries match by prefix, so texts with different
        // suffixes become separate keys.
        var allLogs = await _ctx.MontJournMobLog.Where(log => log.MontJourn.Montageauftragsnummer == montageauftrag.Montageauftragsnummer &&
                                               (keys.Contains(log.LogEintrag) || log.LogEintrag.StartsWith("Monteurunterschift") ||
                                                log.LogEintrag.StartsWith("Kundenunterschift")))
            .Select(log => new {log.LogEintrag, log.Zeitpunkt})
            .GroupBy(log => log.LogEintrag)
            .Select(group =>
                group.OrderByDescending(log => log.Zeitpunkt)
                    .FirstOrDefault()).ToDictionaryAsync(log => log.LogEintrag, log => log.Zeitpunkt);

        // The transfer and creation entries both write ZeitpunktAuftragsannahme, so when both
        // exist the one enumerated later overwrites the other. The same holds for several
        // signature keys that share a prefix.
        foreach (var log in allLogs)
        {
            if (string.Equals(log.Key, "Auftrag an mobiles Gerät übertragen") ||
                string.Equals(log.Key, "Auftrag am mobilen Gerät angelegt"))
                montageauftrag.ZeitpunktAuftragsannahme = log.Value;

            if (string.Equals(log.Key, "Auftrag abgeschlossen"))
                montageauftrag.ZeitpunktAuftragsabschluss = log.Value;

            if (log.Key.StartsWith("Monteurunterschift")) montageauftrag.ZeitpunktUnterschriftMonteur = log.Value;

            if (log.Key.StartsWith("Kundenunterschift")) montageauftrag.ZeitpunktUnterschriftKunde = log.Value;
        }
    }
}
