/*
 * Tells a client whether a store update is needed and which package applies, serialized as "store"
 * and "package".
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto
{
    public class DtoUpdateInfo
    {
        [JsonProperty("store")]
        public bool? IsStoreUpdateNeeded { get; set; }

        [JsonProperty("package")]
        public string UpdatePackageName { get; set; }
    }
}
