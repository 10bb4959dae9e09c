/*
 * Short-backed, 0 to 3; a separate type from Journal.ZahlungStatus, whose numbering differs.
 */
namespace Alvedor.Api.Model.Values.Eingangsrechnungsbuch;

public enum ZahlungStatus : short
{
    Unbezahlt = 0,
    ZurZahlungAngewiesen =1,
    Teilbezahlt = 2,
    Bezahlt = 3
}
