/*
 * Filters orders by order number or process number. The favourite reference target is initialised
 * to Bezugsziel.Archiv.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoFilterBestellung
{
    public string BestellNr { get; set; }
    public string VorgangsNr { get; set; }
    public bool ProjektFavoritBestellungen { get; set; }
    public Bezugsziel ProjektFavoritBestellungenBezugsziel { get; set; } = Bezugsziel.Archiv;
}
