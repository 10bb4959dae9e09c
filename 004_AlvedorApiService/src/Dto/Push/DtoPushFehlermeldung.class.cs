/*
 * Failure report for one device: its platform and token, the error texts, and a flag telling the
 * caller to drop that registration.
 */
using Alvedor.Api.Model.Values.Push;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoPushFehlermeldung
    {
        public DeviceType DeviceType { get; set; }
        public string RegistrationId { get; set; }
        public bool RemoveRegistration { get; set; }
        public IEnumerable<string> Fehler { get; set; }
    }
}
