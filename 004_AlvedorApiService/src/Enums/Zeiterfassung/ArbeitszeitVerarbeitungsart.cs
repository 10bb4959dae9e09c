/*
 * Stunden is -1 and Anzahl is 0, so default(ArbeitszeitVerarbeitungsart) gives Anzahl.
 */
namespace Alvedor.Api.Service.Enums.Zeiterfassung
{
    public enum ArbeitszeitVerarbeitungsart
    {
        Stunden = -1,
        Anzahl = 0
    }
}
