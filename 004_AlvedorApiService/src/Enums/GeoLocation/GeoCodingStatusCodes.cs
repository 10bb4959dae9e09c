namespace Alvedor.Api.Service.Enums.GeoLocation
{
    /// <summary>
    /// _geoCode.Status
    /// </summary>
    public enum GeoCodingStatusCodes
    {
        /// <summary>
        /// indicates that no errors occurred; the address was successfully parsed and at least one geocode was returned
        /// </summary>
        Ok = 0,
        /// <summary>
        /// indicates that the geocode was successful but returned no results. This may occur if the geocoder was passed a non-existent address.
        /// </summary>
        ZeroResults = 1,
        /// <summary>
        /// indicates that you are over your quota.
        /// </summary>
        OverDailyLimit = 2,
        /// <summary>
        /// indicates that you are over your per-second quota.
        /// </summary>
        OverQueryLimit = 3,
        /// <summary>
        /// indicates that your request was denied, generally because of lack of a sensor parameter.
        /// </summary>
        RequestDenied = 4,
        /// <summary>
        /// generally indicates that the query (address) was missing.
        /// </summary>
        InvalidRequest = 5,
        /// <summary>
        /// indicates that the request could not be processed due to a server error. The request may succeed if you try again.  
        /// </summary>
        UnknownError = 6,
        /// <summary>
        /// Numbers 0 to 7 are explicit, so casting an int code always maps to the same member even
        /// if the members are reordered. Code 7 is the only one without a description above.
        /// </summary>
        MoreThanOneLocationFound = 7,
    }
}
