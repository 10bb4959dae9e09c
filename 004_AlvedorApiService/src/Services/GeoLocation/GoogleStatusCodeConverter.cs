/*
 * Converts the status string of a Google Geocoding reply to and from GeoCodingStatusCodes for
 * Newtonsoft.Json, using one fixed table in both directions.
 */
using Alvedor.Api.Service.Enums.GeoLocation;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.GeoLocation;

/// <summary>
/// Liest den Status der Google-Geocoding-Antwort ("OK", "ZERO_RESULTS", …) als <see cref="GeoCodingStatusCodes"/>.
/// </summary>
public class GoogleStatusCodeConverter : JsonConverter<GeoCodingStatusCodes>
{
    private static readonly Dictionary<string, GeoCodingStatusCodes> Codes = new()
    {
        { "OK", GeoCodingStatusCodes.Ok },
        { "ZERO_RESULTS", GeoCodingStatusCodes.ZeroResults },
        { "OVER_DAILY_LIMIT", GeoCodingStatusCodes.OverDailyLimit },
        { "OVER_QUERY_LIMIT", GeoCodingStatusCodes.OverQueryLimit },
        { "REQUEST_DENIED", GeoCodingStatusCodes.RequestDenied },
        { "INVALID_REQUEST", GeoCodingStatusCodes.InvalidRequest },
        { "UNKNOWN_ERROR", GeoCodingStatusCodes.UnknownError }
    };

    /// <summary>
    /// The lookup is case-sensitive: "OK" maps to Ok, while "ok", a number or a null token all read
    /// as UnknownError.
    /// </summary>
    public override GeoCodingStatusCodes ReadJson(JsonReader reader, Type objectType, GeoCodingStatusCodes existingValue, bool hasExistingValue, JsonSerializer serializer)
        => reader.Value is string s && Codes.TryGetValue(s, out var code) ? code : GeoCodingStatusCodes.UnknownError;

    /// <summary>
    /// This is a reverse lookup. A value missing from the table, such as MoreThanOneLocationFound,
    /// finds the default pair whose Key is null and is written as "UNKNOWN_ERROR".
    /// </summary>
    public override void WriteJson(JsonWriter writer, GeoCodingStatusCodes value, JsonSerializer serializer)
        => writer.WriteValue(Codes.FirstOrDefault(c => c.Value == value).Key ?? "UNKNOWN_ERROR");
}
