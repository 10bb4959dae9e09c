/*
 * Maps one geocoding result: its address components, formatted address, geometry, place id and
 * type tags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoResult
{
    /// <summary>
    /// AccessPoints is kept as a list of plain objects, so its entries are not mapped onto any
    /// typed model.
    /// </summary>
    [JsonProperty("access_points")]
    public List<object> AccessPoints { get; set; }

    [JsonProperty("address_components")]
    public List<DtoAddressComponent> AddressComponents { get; set; }

    [JsonProperty("formatted_address")]
    public string FormattedAddress { get; set; }

    [JsonProperty("geometry")]
    public DtoGeometry DtoGeometry { get; set; }

    [JsonProperty("place_id")]
    public string PlaceId { get; set; }

    [JsonProperty("types")]
    public List<string> Types { get; set; }
}
