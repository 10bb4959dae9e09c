using Alvedor.Api.Service.Enums.Nummernkreis;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Contracts
{
    /// <summary>
    /// Both methods report failure through the return value, false or an empty string, rather than
    /// by exception, so callers must check the result before storing a Vorgang number.
    /// skipTestAufVorgang defaults to false.
    /// </summary>
    internal interface INummernkreisService
    {
        /// <summary>
        /// Prüft ob die hinterlegten Nummernkreise eine Vorgangsnummer für die gegebene Vorgangsart erzeugen
        /// </summary>
        /// <param name="vorgangsart">Die Vorgangsart, für die ein Nummernkreis erstellt werden soll</param>
        /// <param name="vorgangsNummer">Die Vorgangsnummer, die zu einem Vorgang hinterlegt werden soll</param>
        /// <param name="skipTestAufVorgang">True, dass für den gegebenen Stand der Vorgangsnummer geprüft werden soll, ob der Vorgang bereits angelegt wurde. Nur wenn das hinterelgte Pattern auf den Nummernkreis passt</param>
        /// <returns>True, wenn die Validierung erfolgreich war, ansosten false</returns>
        Task<bool> ValidateVorgangsNummer(VorgangsArt vorgangsart, string vorgangsNummer, bool skipTestAufVorgang = false);

        /// <summary>
        /// Erzeugt die nächste gültige Vorgangsnummer an Hand der hinterlegten Nummernkreise
        /// </summary>
        /// <param name="vorgangsart">Die Vorgangsart, für die ein Nummernkreis erstellt werden soll</param>
        /// <returns>Einer gültigen Vorgangsnummer, ansonsten <see cref="string.Empty"/></returns>
        Task<string> GetNextVorgangsNummer(VorgangsArt vorgangsart);
    }
}
