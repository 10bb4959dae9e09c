/*
 * Declares the public push contract: registering a device by registration id, DeviceType and
 * AppClientId, unregistering it by id alone, and sending four kinds of message.
 */
using Alvedor.Api.Model.Values.Push;

namespace Alvedor.Api.Service.Services.Push.Contracts;

public interface IPushService
{
    Task RegisterDeviceAsync(string registrationId, DeviceType deviceType, AppClientId appClientId);

    Task UnregisterDeviceAsync(string registrationId);

    /// <summary>
    /// Each send method takes its recipients as a list of Kuerzel strings; Aktivitaet and Termin
    /// messages use int ids, Auftrag messages a montageauftragNr string.
    /// </summary>
    Task SendNeueAktivitaetNachrichtAsync(int aktivitaetId, IList<string> empfaengerKuerzel);

    Task SendNeuerTerminNachrichtAsync(int terminId, IList<string> empfaengerKuerzel);

    Task SendNeuerAuftragNachrichtAsync(string montageauftragNr, IList<string> empfaengerKuerzel);

    Task SendAuftragEntzogenNotificationAsync(string montageauftragNr, IList<string> empfaengerKuerzel);
}
