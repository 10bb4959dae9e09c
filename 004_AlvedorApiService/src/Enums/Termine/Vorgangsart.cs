/*
 * Process kinds an appointment can belong to, numbered 0 to 3.
 */
namespace Alvedor.Api.Service.Enums.Termine
{
    public enum Vorgangsart
    {
        Regie = 0,
        Projekt = 1,
        Wartungsauftrag = 2,
        Sonstiges = 3
    }
}
