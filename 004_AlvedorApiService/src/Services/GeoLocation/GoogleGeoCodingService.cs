/*
 * Turns a street plus place into latitude and longitude by calling the Google Geocoding API
 * through an HttpClient from the factory. The API key comes from the first general Grunddaten
 * entry under GrdKeyGoogleApiKey, the endpoint comes from configuration, and the JSON reply is
 * read with Newtonsoft.Json. A missing key ends in a configuration exception. A status other than
 * Ok, or more than one match, ends in AlvedorDataGoogleException.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.GoogleGeoCoding;
using Alvedor.Api.Service.Enums.GeoLocation;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.GeoLocation.Contracts;
using Alvedor.Api.Service.Services.GeoLocation.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.GeoLocation;

/// <summary>
/// Ermittelt die Koordinaten einer Anschrift über die Google Geocoding API.
/// Der API-Schlüssel steht in den allgemeinen Grunddaten (<see cref="GrdKeyGoogleApiKey"/>);
/// die Adresse der API ist die Einstellung <c>GoogleGeoCoding:Url</c> (Vorgabe: Googles Adresse).
/// </summary>
internal class GoogleGeoCodingService : IGeoCodingService
{
    public const string GrdKeyGoogleApiKey = "GoogleApiKey";
    public const string DefaultUrl = "https://maps.googleapis.com/maps/api/geocode/json";

    private readonly ILogger<GoogleGeoCodingService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IConfiguration _configuration;

    public GoogleGeoCodingService(ILogger<GoogleGeoCodingService> logger, IGrunddatenService grunddatenService, IHttpClientFactory httpClientFactory, IConfiguration configuration)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _httpClientFactory = httpClientFactory;
        _configuration = configuration;
    }

    public async Task<DtoGeoLocation> GetCoordinatesFromAddressAsync(string strasse, DtoOrt ort)
    {
        _logger.LogTrace("{Method} ({strasse}, {@ort})", nameof(GetCoordinatesFromAddressAsync), strasse, ort);

        var apiKey = await LoadApiKeyAsync();
        // A missing or blank key fails here, before any request is sent.
        if (string.IsNullOrEmpty(apiKey))
        {
            throw new AlvedorServerConfigurationException("Es ist kein Google API-Schlüssel hinterlegt.");
        }

        // Blank parts are dropped before joining. For example, street "S 1", Plz "P", Ort "O" and
        // no Land give "S 1, P O". With no Plz the Trim leaves "O", and a null ort leaves only the
        // street.
        var anschrift = string.Join(", ", new[] { strasse, $"{ort?.Plz} {ort?.Ort}".Trim(), ort?.Land }.Where(t => !string.IsNullOrWhiteSpace(t)));
        // GoogleGeoCoding:Url can override the base address. Address and key are both escaped
        // because they become query-string values.
        var url = $"{_configuration.GetValue("GoogleGeoCoding:Url", DefaultUrl)}?address={Uri.EscapeDataString(anschrift)}&key={Uri.EscapeDataString(apiKey)}";

        // A reply that deserializes to null is treated as UnknownError, so it ends in the status
        // exception below.
        var antwort = JsonConvert.DeserializeObject<DtoGoogleMapsLocation>(await _httpClientFactory.CreateClient().GetStringAsync(url))
                      ?? new DtoGoogleMapsLocation { Status = GeoCodingStatusCodes.UnknownError };

        if (antwort.Status != GeoCodingStatusCodes.Ok)
        {
            // The message text comes from StatusCodesLookup, and the exception also carries the
            // status itself.
            throw new AlvedorDataGoogleException($"Die Anschrift '{anschrift}' konnte nicht ermittelt werden: {StatusCodesLookup()[antwort.Status]}", antwort.Status);
        }

        // An ambiguous address is rejected rather than resolved to one of its matches.
        // MoreThanOneLocationFound is raised by this code, not read from the reply.
        if (antwort.Results.Count > 1)
        {
            throw new AlvedorDataGoogleException($"Zur Anschrift '{anschrift}' wurden {antwort.Results.Count} Orte gefunden.", GeoCodingStatusCodes.MoreThanOneLocationFound);
        }

        var location = antwort.Results[0].DtoGeometry.DtoLocation;
        return new DtoGeoLocation { Latitude = location.Latitude, Longitude = location.Longitude, GeoCodingStatusCodes = GeoCodingStatusCodes.Ok };
    }

    /// <summary>
    /// Builds a new dictionary on each call. It includes a text for MoreThanOneLocationFound, which
    /// this service raises itself.
    /// </summary>
    public IDictionary<GeoCodingStatusCodes, string> StatusCodesLookup() =>
        new Dictionary<GeoCodingStatusCodes, string>
        {
            { GeoCodingStatusCodes.Ok, "OK" },
            { GeoCodingStatusCodes.ZeroResults, "Die Anschrift wurde nicht gefunden." },
            { GeoCodingStatusCodes.OverDailyLimit, "Das tägliche Kontingent ist aufgebraucht." },
            { GeoCodingStatusCodes.OverQueryLimit, "Zu viele Anfragen in kurzer Zeit." },
            { GeoCodingStatusCodes.RequestDenied, "Die Anfrage wurde abgelehnt (API-Schlüssel prüfen)." },
            { GeoCodingStatusCodes.InvalidRequest, "Die Anfrage ist ungültig (Anschrift fehlt)." },
            { GeoCodingStatusCodes.UnknownError, "Unbekannter Fehler." },
            { GeoCodingStatusCodes.MoreThanOneLocationFound, "Mehrere Orte gefunden." }
        };

    public async Task<bool> IsGoogleApiSettedAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(IsGoogleApiSettedAsync));
        return !string.IsNullOrEmpty(await LoadApiKeyAsync());
    }

    /// <summary>
    /// Only the first entry counts, and it is trimmed, so a key made only of spaces is treated as
    /// missing.
    /// </summary>
    private async Task<string> LoadApiKeyAsync()
        => (await _grunddatenService.LoadAllgemeinAsync(GrdKeyGoogleApiKey)).FirstOrDefault()?.GrdInhalt?.Trim();
}
