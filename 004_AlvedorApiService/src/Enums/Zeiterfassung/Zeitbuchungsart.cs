/*
 * Two booking sources, Stundenerfassung at 0 and Montageauftragsjournal at 1.
 */
namespace Alvedor.Api.Service.Enums.Zeiterfassung
{
    /// <summary>
    /// Archiv.Quelle
    /// </summary>
    public enum Zeitbuchungsart
    {
        Stundenerfassung,
        Montageauftragsjournal
    }
}
