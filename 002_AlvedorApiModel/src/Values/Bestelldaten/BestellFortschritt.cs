/*
 * Codes 0 to 7 rise in declaration order, with Storniert at 90; Geschlossen and Eingetragen alias
 * Abgeschlossen and Erfasst.
 */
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
    Geschlossen = Abgeschlossen, // Name der Aufrufer (004),
    // Name der Aufrufer (004, Bestellung)
    Eingetragen = Erfasst
}
