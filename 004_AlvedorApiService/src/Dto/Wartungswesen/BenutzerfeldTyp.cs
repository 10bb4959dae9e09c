/*
 * Value kinds for a user field: free text, choice, integer, decimal or date.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public enum BenutzerfeldTyp
    {
        Freitext,
        Textauswahl,
        Ganzzahl,
        Dezimalzahl,
        Datum
    }
}
