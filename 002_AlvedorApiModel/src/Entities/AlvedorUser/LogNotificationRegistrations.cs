/*
 * Records one registration string for a user, who is identified by the Anmeldekuerzel text rather
 * than a numeric key, together with the DeviceType and AppClientId enum values.
 */
using Alvedor.Api.Model.Values.Push;

#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogNotificationRegistrations
    {
        public int Id { get; set; }

        public string Anmeldekuerzel { get; set; }

        public string RegistrationId { get; set; }

        public DeviceType DeviceType { get; set; }
        public AppClientId AppClientId { get; set; }
    }
}
