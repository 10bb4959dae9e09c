/*
 * Holds latitude and longitude as doubles, bound to the JSON names lat and lng.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoLocation
{
    [JsonProperty("lat")]
    public double Latitude { get; set; }

    [JsonProperty("lng")]
    public double Longitude { get; set; }
}
