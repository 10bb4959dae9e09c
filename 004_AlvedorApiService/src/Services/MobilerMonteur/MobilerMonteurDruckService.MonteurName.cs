using AutoMapper;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;
#if OTHER_VERSION // Kopf einer anderen Generation (Primärkonstruktor); der Konstruktor steht in src/Services/MobilerMonteur/MobilerMonteurDruckService.cs
internal partial class MobilerMonteurDruckService(

    AlvedorContext ctx,
    IMapper mapper,
    ILogService<MobilerMonteurDruckService> logger,
        ISageFibuDataService sageFibuDataService,
        IBenutzerContext benutzerContext,
        ILogService<DruckService> loggerDruck,
        IAblageService ablageService,
        IProzessSystemService prozSystemService

    ) : DruckService(
        ctx,
        mapper,
       loggerDruck,
       sageFibuDataService,
       benutzerContext,
       ablageService,
       prozSystemService), IMobilerMonteurDruckService
#else
internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
#endif
{

    async Task PatchMonteurNameAsync(DtoMontageauftrag montageAuftrag)
    {
        Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchMonteurNameAsync), montageAuftrag.Montageauftragsnummer);
        var monteur = await _ctx.Personal
            .Where(p => p.PersonalNr == _benutzerContext.Personalnummer)
            .Select(p => new
            {
                PersonalName = p.Name,
                p.Adresse
            })
              .FirstOrDefaultAsync();
        if (monteur == null)
        {
            var benutzer = await _ctx.LogBenutzer.
                Where(b => b.Anmeldekuerzel == _benutzerContext.Anmeldekuerzel)
                    .Select(p => new
                    {
                        PersonalName = p.Nachname + ((string.IsNullOrEmpty(p.Vorname)) ? "" : ", " + p.Vorname),
                        p.Adresse
                    })
                          .FirstOrDefaultAsync();

            monteur = benutzer;
        }
        if (monteur == null)
        {
            montageAuftrag.MonteurName = string.Empty;
            return;
        }
        montageAuftrag.MonteurName =
            (string.IsNullOrEmpty(monteur.Adresse?.Name))
                ? (string.IsNullOrEmpty(monteur.Adresse?.Vorname)) ? monteur.PersonalName
                : monteur.Adresse?.Name + ", " + monteur.Adresse?.Vorname
                : (string.IsNullOrEmpty(monteur.Adresse?.Vorname)) ? monteur.Adresse?.Name ?? string.Empty
            : monteur.Adresse?.Name + ", " + monteur.Adresse?.Vorname;
    }

#if OTHER_VERSION // andere Version: AlvedorErfassung und DtoMontageauftrag.Maschinen gibt es nicht, kein Aufrufer
    private async Task PatchMitarbeiterNameColumnAsync(DtoMontageauftrag montageauftrag)
    {
        var mitarbeiterDict = await _ctx.AlvedorErfassung
            .Where(r => r.Montageauftrag == montageauftrag.Montageauftragsnummer)
            .GroupBy(r => new { r.Personalnummer, r.RessourcenName })
            .ToDictionaryAsync(g => g.Key.Personalnummer ?? g.Key.RessourcenName ?? "?", g => g.Min(g => g.Berichtsdatum));

        foreach (var item in montageauftrag.Maschinen)
        {
            item.MitarbeiterName =
                string.Join(", ", mitarbeiterDict
                .OrderBy(m => m.Value)
                .Select(m => m.Key));
        }
    }
#endif

}
