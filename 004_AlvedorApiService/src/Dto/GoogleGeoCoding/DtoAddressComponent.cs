/*
 * Maps one address component of a Google Geocoding response. The JsonProperty attributes bind the
 * snake_case JSON names to these properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoAddressComponent
{
    [JsonProperty("long_name")]
    public string LongName { get; set; }

    [JsonProperty("short_name")]
    public string ShortName { get; set; }

    [JsonProperty("types")]
    public List<string> Types { get; set; }
}
