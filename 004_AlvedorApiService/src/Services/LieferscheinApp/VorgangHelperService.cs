/*
 * Checks and reads transaction headers for the delivery-note app, dispatching on the transaction
 * kind to one of three tables, Projekt, Regie or RegieWartung, each matched on ProjNr.
 * EnsureVorgangAsync only validates and returns nothing, signalling failure by exception.
 * LoadVorgangDatenAsync projects the matched row into a DtoVorgangDaten built from the incoming
 * DtoVorgang. It does not itself reject an empty number or a versioned project, so those checks
 * happen only in EnsureVorgangAsync.
 */
using LinqKit;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Services.LieferscheinApp.Contracts;
using Alvedor.Api.Model;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.LieferscheinApp;

internal class VorgangHelperService : IVorgangHelperService
{
    private readonly ILogger<VorgangHelperService> _logger;
    private readonly IAlvedorContext _ctx;

    public VorgangHelperService(IAlvedorContext ctx, ILogger<VorgangHelperService> logger){
        _logger = logger;
        _ctx = ctx;
    }

    /**
       Prüfe, ob der Vorgang existiert
    */
    public async Task EnsureVorgangAsync(DtoVorgang vorgang)
    {
        _logger.LogTrace("{Method} ({vorgang})",nameof(EnsureVorgangAsync), vorgang);
        // Rejected before any query, so an empty number never reaches a database lookup.
        if(string.IsNullOrEmpty(vorgang.VorgangsNr)){
            throw new AlvedorInvalidOperationException("VorgangsNr nicht angegeben.");
        }

        string? result = null;
        switch(vorgang.Vorgangsart){
            case Enums.LieferscheinApp.VorgangsArt.Projekt:
                // Only the number and whether Version is non-zero are fetched; a project with a
                // Version other than 0 is refused even though it exists.
                var vProjekt = await _ctx.Projekt
                                         .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                         .Select(x => new {
                                                             x.ProjNr,
                                                             Revision = x.Version != 0
                                                          })
                                         .FirstOrDefaultAsync();
                if(vProjekt != null){
                    if(vProjekt.Revision){
                        throw new AlvedorInvalidOperationException("Zu versionierten Projekten kann keine Bestellung erfasst werden.");
                    }
                    // result stays null when no project matches, and the check after the switch
                    // turns that into the not-found error.
                    result = vProjekt.ProjNr;
                }
                break;
            
            case Enums.LieferscheinApp.VorgangsArt.Wartungsauftrag:
                // Wartungsauftrag and Regie only need to exist, so the matched ProjNr itself
                // serves as the result.
                result = await _ctx.RegieWartung
                                   .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                   .Select(x => x.ProjNr)
                                   .FirstOrDefaultAsync();
                break;
            
            case Enums.LieferscheinApp.VorgangsArt.Regie:
                result = await _ctx.Regie
                                   .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                   .Select(x => x.ProjNr)
                                   .FirstOrDefaultAsync();
                break;

            // Any kind outside the three handled ones is an argument error, distinct from the
            // invalid-operation error raised for a missing record.
            default:
                throw new AlvedorArgumentException($"Der Vorgang '{vorgang.Vorgangsart}' ist nicht definiert.");
        }
        // A found row with an empty ProjNr is treated the same as no row at all.
        if(string.IsNullOrEmpty(result)){
            throw new AlvedorInvalidOperationException($"Der Vorgang vom Typ '{vorgang.Vorgangsart}' mit '{vorgang.VorgangsNr}' konnte nicht gefunden werden.");
        }
    }

    public async Task<DtoVorgangDaten> LoadVorgangDatenAsync(DtoVorgang vorgang)
    {
        _logger.LogTrace("{Method} ({vorgang})",nameof(LoadVorgangDatenAsync), vorgang);
        DtoVorgangDaten? result = null;
        switch(vorgang.Vorgangsart){
            case Enums.LieferscheinApp.VorgangsArt.Regie:
                // Regie and Wartungsauftrag map the same columns: RechAdr becomes Kommission,
                // BauHrAdr becomes Lieferadresse, and Direktlieferung is always false.
                result = await _ctx.Regie
                                   .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                   .Select(x => new DtoVorgangDaten(vorgang) 
                                   {
                                       Direktlieferung = false,
                                       Kommission = x.RechAdr,
                                       Lieferadresse = x.BauHrAdr,
                                       AbteilungsNr = x.Abteilungsnummer
                                   })
                                   .FirstOrDefaultAsync();
                break;
            
            case Enums.LieferscheinApp.VorgangsArt.Projekt:
                // For projects the mapping differs: BauHrAdr becomes Kommission and ProjAdr
                // becomes Lieferadresse. Direktlieferung is true only when the stored flag equals
                // 1, so 0 or any other value gives false.
                result = await _ctx.Projekt
                                   .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                   .Select(x => new DtoVorgangDaten(vorgang) 
                                   {
                                       Direktlieferung = x.Direktlieferung == 1,
                                       Kommission = x.BauHrAdr,
                                       Lieferadresse = x.ProjAdr,
                                       AbteilungsNr = x.AbtNr
                                   })
                                   .FirstOrDefaultAsync();
                break;

            case Enums.LieferscheinApp.VorgangsArt.Wartungsauftrag:
                result = await _ctx.RegieWartung
                                   .Where(x => x.ProjNr == vorgang.VorgangsNr)
                                   .Select(x => new DtoVorgangDaten(vorgang)
                                   {
                                       Direktlieferung = false,
                                       Kommission = x.RechAdr,
                                       Lieferadresse = x.BauHrAdr,
                                       AbteilungsNr = x.Abteilungsnummer
                                   })
                                   .FirstOrDefaultAsync();
                break;

            default:
                throw new AlvedorArgumentException($"Der Vorgang '{vorgang.Vorgangsart}' ist nicht definiert.");
        }
        // No matching row raises the framework's InvalidOperationException here, not an Alvedor
        // exception as in EnsureVorgangAsync.
        if(result == null){
            throw new InvalidOperationException("Adressdaten zu Vorgang '" + vorgang.VorgangsNr + "' konnten nicht geladen werden.");
        }
        return result;
    }
}
