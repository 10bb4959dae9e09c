/*
 * Recipients for contract printing, numbered explicitly 0 to 6, so reordering the members keeps
 * their values.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen.VertragDruck
{
    public enum Empfaenger
    {
        Anlage = 0,
        Rechnung = 1,
        Eigentuemer = 2,
        Mieter = 3,
        Hausverwalter = 4,
        Hausmeister = 5,
        Paechter = 6
    }
}
