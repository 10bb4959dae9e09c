/*
 * Describes one ordered line and the deliveries booked against it. The constructor gives
 * LieferPositionen an empty list, so deliveries can be appended directly.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoBestellPosition
{
    public DtoBestellPosition()
    {
        LieferPositionen = new List<DtoLieferPosition>();
    }

    public string BestellKey { get; set; }
    public string Kurztext1 { get; set; }
    public string Kurztext2 { get; set; }
    public decimal? AnzahlBestellt { get; set; }
    /// <summary>
    /// AnzahlBestellt and AnzahlBereitsGeliefert are both nullable. Nothing here derives either of
    /// them from the other or from LieferPositionen.
    /// </summary>
    public decimal? AnzahlBereitsGeliefert { get; set; }
    public string Titel { get; set; }
    public string Positionsnummer { get; set; }
    public string UnterPositionsnummer { get; set; }
    public string Bereich { get; set; }
    public string Artikelnummer { get; set; }
    public decimal? Nettopreis { get; set; }
    public string Einheit { get; set; }
    public decimal? Preiseinheit { get; set; }
    public IList<DtoLieferPosition> LieferPositionen { get; set; }
}
