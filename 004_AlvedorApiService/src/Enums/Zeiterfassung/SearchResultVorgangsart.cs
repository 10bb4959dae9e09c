/*
 * Four transaction kinds of a search result, with values 0 to 3.
 */
namespace Alvedor.Api.Service.Enums.Zeiterfassung
{
    public enum SearchResultVorgangsart
    {
        Regie,
        Projekt,
        Wartung,
        Montageauftrag
    }
}
