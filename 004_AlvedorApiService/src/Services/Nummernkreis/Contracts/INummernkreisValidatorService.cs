using Alvedor.Api.Service.Enums.Nummernkreis;

namespace Alvedor.Api.Service.Services.Nummernkreis.Contracts;

internal interface INummernkreisValidatorService
{
    /// <summary>
    /// Prüft, ob die angegebene Vorgangsnummer gültig im aktuell gesetzten Nummernkreis ist.
    /// </summary>
    Task<bool> ValidateVorgangsNummerAsync(VorgangsArt vorgangsart, string vorgangsNummer, bool skipTestAufVorgang = false);
}
