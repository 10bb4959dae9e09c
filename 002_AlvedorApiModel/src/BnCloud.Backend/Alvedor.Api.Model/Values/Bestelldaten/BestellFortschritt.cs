namespace Alvedor.Api.Model.Values.Bestelldaten;

public enum BestellFortschritt
{
    Angelegt = 0,
    Erfasst = 1,
    Gedruckt = 2,
    Teillieferung = 3,
    LieferungErfolgt = 4,
    ZuvielGeliefert  = 5,
    RechnungTeilgeprueft = 6,
    Abgeschlossen = 7,
    Storniert = 90,
}
