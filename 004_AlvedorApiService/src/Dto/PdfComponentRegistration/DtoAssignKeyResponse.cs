using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.PdfComponentRegistration
{
    /// <summary>
    /// Response counterpart of DtoAssignKeyRequest, with wire names taken from JsonProperty.
    /// </summary>
    public class DtoAssignKeyResponse
    {
        /// <summary>
        /// Bundle id of your application
        /// </summary>
        [JsonProperty("bundle_id")]
        public string BundleId { get; set; }

        /// <summary>
        /// Always net
        /// </summary>
        [JsonProperty("platform")]
        public string Platform { get; set; }

        /// <summary>
        /// Short hash to add into your application’s configuration without bundle_id and platform
        /// </summary>
        [JsonProperty("license_key")]
        public string LicenseKey { get; set; }

        /// <summary>
        /// Long license identifier you can use to control your assigned license (currently few functions are available)
        /// </summary>
        [JsonProperty("license_id")]
        public string LicenseId { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing happens and a malformed value still deserializes.
        /// </summary>
        [JsonProperty("updates_expire_at")]
        public string UpdatesExpireAt { get; set; }
    }
}
