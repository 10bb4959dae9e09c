/*
 * Gives a viewport box by its northeast and southwest corner points.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoViewport
{
    [JsonProperty("northeast")]
    public DtoLocation Northeast { get; set; }

    [JsonProperty("southwest")]
    public DtoLocation Southwest { get; set; }
}
