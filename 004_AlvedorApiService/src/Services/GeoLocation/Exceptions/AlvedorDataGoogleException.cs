/*
 * Data exception that also carries the geocoding status code reported with the failure.
 */
using Alvedor.Api.Service.Enums.GeoLocation;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.GeoLocation.Exceptions;

public class AlvedorDataGoogleException(string message, GeoCodingStatusCodes statusCode) : AlvedorDataException(message)
{
    public GeoCodingStatusCodes StatusCode { get; } = statusCode;
}
