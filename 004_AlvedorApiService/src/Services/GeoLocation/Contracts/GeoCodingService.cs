/*
 * Declares geocoding a street and DtoOrt into coordinates, a status-code text lookup, and a check
 * of whether the Google API setting is present.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.GeoLocation;

namespace Alvedor.Api.Service.Services.GeoLocation.Contracts
{
    public interface IGeoCodingService
    {
        Task<DtoGeoLocation> GetCoordinatesFromAddressAsync(string strasse, DtoOrt ort);
        IDictionary<GeoCodingStatusCodes, string> StatusCodesLookup();

        Task<bool> IsGoogleApiSettedAsync();
    }
}
