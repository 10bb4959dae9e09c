using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.PdfComponentRegistration
{
    /// <summary>
    /// JsonProperty fixes the snake_case wire names, so renaming properties leaves the JSON
    /// unchanged.
    /// </summary>
    public class DtoAssignKeyRequest
    {
        /// <summary>
        /// Required. Bundle id of your application.
        /// </summary>
        [JsonProperty("bundle_id")]
        public string BundleId { get; set; }

        /// <summary>
        /// Required. Must only be net.
        /// </summary>
        [JsonProperty("platform")]
        public string Platform { get; set; }
    }
}
