/*
 * Search modes, with Unbekannt at 0 as the unset default.
 */
namespace Alvedor.Api.Service.Enums.Vorgangssuche
{
    public enum SucheType
    {
        Unbekannt,
        Aktive,
        Kreditorenauswahl
    }
}
