using ICSharpCode.SharpZipLib.Zip;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service._Base;
using Alvedor.Api.Service.Data.Bestellwesen.Contracts;
using Alvedor.Api.Service.Data.Lieferanten.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Service.Services.Checkliste.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Montageauftragsjournal.Contracts;
using Alvedor.Api.Service.Services.Montageauftragskopf.Contracts;
using Alvedor.Api.Service.Services.Objektstammdaten.Contracts;
using Alvedor.Api.Service.Services.Rechnung.Contracts;
using Alvedor.Api.Service.Services.Systemadministration.Contracts;
using Alvedor.Api.Service.Statics.Contracts;
using Alvedor.Api.Service.Utils.Lieferantenrechnung;
using Alvedor.Api.Service.Utils.Monteur;
using Alvedor.Api.Service.Utils.Montageauftragsjournal;
using Alvedor.Api.Shared.Constants.MobilerMonteur;
using Alvedor.Api.Shared.Constants.Monteur;
using Alvedor.Api.Shared.Contracts.Monteur;
using Alvedor.Api.Shared.Enums;
using Alvedor.Identity.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Rechnungsart = Alvedor.Api.Shared.Enums.MobilerMonteur.Rechnungsart;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
{
    private async Task PatchZeitstempelAsync(DtoMontageauftrag montageauftrag)
    {
        Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchZeitstempelAsync), montageauftrag.Montageauftragsnummer);

        var keys = new[]{"Auftrag an mobiles Gerät übertragen", "Auftrag am mobilen Gerät angelegt", "Auftrag abgeschlossen"};
        var allLogs = await _ctx.MontJournMobLog.Where(log => log.MontJourn.Montageauftragsnummer == montageauftrag.Montageauftragsnummer &&
                                               (keys.Contains(log.LogEintrag) || log.LogEintrag.StartsWith("Monteurunterschift") ||
                                                log.LogEintrag.StartsWith("Kundenunterschift")))
            .Select(log => new {log.LogEintrag, log.Zeitpunkt})
            .GroupBy(log => log.LogEintrag)
            .Select(group =>
                group.OrderByDescending(log => log.Zeitpunkt)
                    .FirstOrDefault()).ToDictionaryAsync(log => log.LogEintrag, log => log.Zeitpunkt);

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
