/*
 * Four invoice kinds, from Rechnung at 0 through Schlussrechnung at 3.
 */
namespace Alvedor.Api.Service.Enums.Vorgangsanzeige
{
    public enum RechnungArt
    {
        Rechnung,
        Abschlag,
        Gutschrift,
        Schlussrechnung
    }
}
