/*
 * Nine kinds of extra-info counts, from Sonderpreise at 0 through Messdaten at 8.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen
{
    public enum ZusatzInfoAnzahlArt
    {
        Sonderpreise,
        Projekte,
        Adressen,
        Auftraege,
        Wartungen,
        RaumInfos,
        Geraetedaten,
        Vertraege,
        Messdaten
    }
}
