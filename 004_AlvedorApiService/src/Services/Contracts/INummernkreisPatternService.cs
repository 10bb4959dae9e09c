using System.Threading.Tasks;
using Alvedor.Api.Service.Enums.Nummernkreis;

namespace Alvedor.Api.Service.Services.Contracts
{
    /// <summary>
    /// An empty string result means no earlier number was found, while a missing Nummernkreis entry
    /// throws; callers must handle both outcomes separately. % and _ in the pattern are read as
    /// wildcards.
    /// </summary>
    internal interface INummernkreisPatternService
    {
        /// <summary>
        /// Ermittelt den letzten verwendeten Nummernkreis eines Vorganges anhand gegebenen Musters (vorhandene Wildcards sind erlaubt)
        /// </summary>
        /// <param name="vorgangsart">Art des Vorganges für den der letzten Vorgangsnummer geladen werden soll</param>
        /// <param name="pattern">Muster, dass erfüllt werden muss.<para>%: Platzhalter für eine beliebige Zeichenkette (bspw.: "ABC%" liefert "ABCDEF")</para><para>_: Platzhalter für ein beliebiges Zeichen (bspw.: "ABC_" liefert "ABCD")</para></param>
        /// <returns>Die letzte verwendete Vorgangsnummer die ungleich <see cref="Nummernkreise.NummernkreisList"/> ist, ansosten <see cref="string.Empty"/></returns>
        /// <exception cref="AlvedorApiNotFoundException">Wenn kein Nummernkreis für den jeweiligen <paramref name="vorgangsart"/> in der Tabelle Nummernkreise vorhanden ist.</exception>
        Task<string> GetMaxKeyByPatternFromDatabaseAsync(VorgangsArt vorgangsart, string pattern);
    }
}
