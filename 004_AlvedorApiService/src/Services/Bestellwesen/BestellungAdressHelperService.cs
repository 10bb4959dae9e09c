/*
 * Works out the delivery address and the commission address for an order from the process data,
 * the order settings and a company address supplied by the caller. The delivery address is picked
 * from the process or the company address by the settings alone. The commission address comes
 * first from a project address row marked "kommission". If that yields nothing, the settings
 * choose between the process's commission and delivery address.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Bestellwesen;

internal class BestellungAdressHelperService : IBestellungAdressHelperService
{
    private readonly ILogger<BestellungAdressHelperService> _logger;
    private readonly IAlvedorContext _ctx;

    public BestellungAdressHelperService(ILogger<BestellungAdressHelperService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    public async Task<(string lieferadresse, string Kommission)> GetLieferKommissionAdresseAsync(DtoVorgangDaten vorgangDaten, DtoEinstellungen bestellSettings, string firmenAdresse)
    {
        _logger.LogTrace("{Method} ({vorgangDaten}, {bestellSettings}, {firmenAdresse})", nameof(GetLieferKommissionAdresseAsync), vorgangDaten, bestellSettings, firmenAdresse);
        // LIEFERADRESSE BESTIMMEN
        var lieferadresseKuerzel = (vorgangDaten.Direktlieferung
                                     || bestellSettings.LieferadresseAusFirmenstamm == Enums.LieferscheinApp.LieferadresseAusFirmenstamm.Nie
                                     ||
                                     (bestellSettings.LieferadresseAusFirmenstamm == Enums.LieferscheinApp.LieferadresseAusFirmenstamm.NichtWennUeberVorgangVorhanden &&
                                      !string.IsNullOrEmpty(vorgangDaten.Lieferadresse)))
            ? vorgangDaten.Lieferadresse : firmenAdresse;

        // KOMMISSIONS-ADRESSE BESTIMMEN
        var kommissionsAdresseViaBemerkung = await LoadBauherrnAdresseAppointedByBemerkungAsync(vorgangDaten);

        // A non-empty project lookup result always wins. Otherwise only the "Kommissionsadresse"
        // setting yields the process commission, and every other setting value yields the process
        // delivery address.
        return (lieferadresseKuerzel, !string.IsNullOrEmpty(kommissionsAdresseViaBemerkung) ? kommissionsAdresseViaBemerkung :
            bestellSettings.KommissionsadresseAus == Enums.LieferscheinApp.KommissionsadresseAus.Kommissionsadresse ?
                vorgangDaten.Kommission : vorgangDaten.Lieferadresse);
    }

    private async Task<string> LoadBauherrnAdresseAppointedByBemerkungAsync(DtoVorgang vorgang)
    {
        _logger.LogTrace("{Method} ({vorgang})", nameof(LoadBauherrnAdresseAppointedByBemerkungAsync), vorgang);
        // Non-project processes return an empty string, so the caller falls back to the settings.
        if (vorgang.Vorgangsart != Enums.LieferscheinApp.VorgangsArt.Projekt)
            return string.Empty;
        // Matches the remark text exactly and takes AdrNrGes from the first matching row. With no
        // ordering, the row picked among several is not fixed. No row gives an empty string.
        return await _ctx.ProjektAdressen.Where(x => x.ProjNr == vorgang.VorgangsNr && x.Bemerkung == "kommission")
                   .Select(x => x.AdrNrGes).FirstOrDefaultAsync() ?? string.Empty;
    }
}
