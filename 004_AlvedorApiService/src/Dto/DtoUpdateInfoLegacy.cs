/*
 * Carries app update information. With Newtonsoft.Json, IsStoreUpdateNeeded and UpdatePackageName
 * map to the JSON keys "store" and "package", and the other properties keep their own names.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto
{
    public class DtoUpdateInfoLegacy
    {
        [JsonProperty("store")]
        public bool? IsStoreUpdateNeeded { get; set; }

        [JsonProperty("package")]
        public string UpdatePackageName { get; set; }

        public string AppVersion { get; set; }

        public string UpdatePackagePath { get; set; }
    }
}
