/*
 * Top-level geocoding response. It holds a list of results, empty by default, and a status read
 * into a GeoCodingStatusCodes value through GoogleStatusCodeConverter.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Enums.GeoLocation;
using Alvedor.Api.Service.Services.GeoLocation;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.GoogleGeoCoding;

public class DtoGoogleMapsLocation
{
    public List<DtoResult> Results { get; set; } = new();

    [JsonConverter(typeof(GoogleStatusCodeConverter))]
    public GeoCodingStatusCodes Status { get; set; }
}
