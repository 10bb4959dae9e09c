/*
 * Nine special-search targets valued 0 to 8, separate from the Core and Vorgangssuche LookupType
 * enums.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche
{
    public enum LookupType
    {
        Anlagen,
        Gruppen,
        Rahmen,
        Geraete,
        Termine,
        Vertraege,
        Vertragspositionen,
        Auftraege,
        Auftragspositionen
    }
}
