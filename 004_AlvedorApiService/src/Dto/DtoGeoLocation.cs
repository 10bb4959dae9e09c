/*
 * Carries the result of a geocoding lookup: a coordinate pair plus the status code reported for
 * that lookup.
 */
using Alvedor.Api.Service.Enums.GeoLocation;

namespace Alvedor.Api.Service.Dto
{
    public class DtoGeoLocation
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public GeoCodingStatusCodes GeoCodingStatusCodes { get; set; }
    }
}
