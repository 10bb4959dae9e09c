/*
 * Maps the geometry of a geocoding result: the point location, the location type text and the
 * viewport box.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoGeometry
{
    [JsonProperty("location")]
    public DtoLocation DtoLocation { get; set; }

    [JsonProperty("location_type")]
    public string LocationType { get; set; }

    [JsonProperty("viewport")]
    public DtoViewport DtoViewport { get; set; }
}
