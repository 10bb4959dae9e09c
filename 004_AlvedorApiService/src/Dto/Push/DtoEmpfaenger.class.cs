/*
 * Push target device with its platform kind and registration token; the app client id stays
 * server-side because JsonIgnore keeps it out of Newtonsoft JSON.
 */
using Alvedor.Api.Model.Values.Push;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoEmpfaenger
    {
        public DeviceType DeviceType { get; set; }
        public string RegistrationId { get; set; }
        [JsonIgnore]
        public AppClientId AppClientId { get; set; }
    }
}
