/*
 * Four push message kinds with implicit values 0 to 3.
 */
namespace Alvedor.Api.Service.Enums.Push
{
    public enum MessageType
    {
        NeueAktivitaet,
        NeuerTermin,
        NeuerAuftrag,
        AuftragEntzogen
    }
}
