/*
 * Short-backed; the codes jump from Abgeschlossen 3 to Zurueckgestellt 8, leaving 4 to 7
 * undefined.
 */
namespace Alvedor.Api.Model.Values.Eingangsrechnungsbuch;

public enum RechnungStatus : short
{
    Angelegt = 0,
    Freigegeben = 1,
    InArbeit = 2,
    Abgeschlossen = 3,
    Zurueckgestellt = 8,
    Storniert = 9
}
