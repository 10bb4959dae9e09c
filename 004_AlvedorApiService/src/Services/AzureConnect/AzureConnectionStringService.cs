/*
 * Resolves the blob container URL used for exchange uploads and downloads, and the choice depends
 * on the calling client's id. Two client ids get their URL as a string from a central HTTP
 * service. That request uses a hardware-parameter token for the azureconnectapi scope. Every other
 * caller, including one with no client id, gets a container in the configured storage account. The
 * container is created on demand, and the caller receives a SAS URI for it that grants all
 * container permissions for one day.
 */
using Azure.Storage.Blobs;
using Azure.Storage;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.AzureConnect;

internal class AzureConnectionStringService : IAzureConnectionStringService
{
    private readonly ILogger<AzureConnectionStringService> _logger;
    private readonly IConfiguration _configuration;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IKeycloakConnector _keycloakConnector;
    private readonly IHttpConnect _httpConnect;
    private readonly IAzureServiceClientFactory _azureServiceClientFactory;
    private readonly ICultureService _cultureService;

    /// <summary>
    /// Default for the CentralTargets:AzureConnectUrlTemplate setting; its {0} placeholder receives
    /// the target name read in BuildAzureConnectionServiceUrl.
    /// </summary>
    private const string AzureConnectionUrlTemplateGetAlvedorAzureConnection =
        "https://identity.vendor.example/relay/{0}/api/AzureConnect/GetAlvedorAzureConnection";

    /// <summary>
    /// Scope requested for the hardware-parameter token that authorises the call to the central
    /// service.
    /// </summary>
    const string Scopes = "azureconnectapi";

    public AzureConnectionStringService(ILogger<AzureConnectionStringService> logger, IConfiguration configuration,
        IBenutzerContext benutzerContext, IKeycloakConnector keycloakConnector, IHttpConnect httpConnect,
        IAzureServiceClientFactory azureServiceClientFactory, ICultureService cultureService)
    {
        _logger = logger;
        _configuration = configuration;
        _benutzerContext = benutzerContext;
        _keycloakConnector = keycloakConnector;
        _httpConnect = httpConnect;
        _azureServiceClientFactory = azureServiceClientFactory;
        _cultureService = cultureService;
    }

    public Task<Uri> GetConnectionStringAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetConnectionStringAsync));

        // A null ClientId equals neither id, so such callers take the on-premise path and end up
        // in the shared default container.
        if (!IsAlvedorClient())
        {
            return CreateOnPremiseBlobContainerUrlAsync();
        }

        return CreateAlvedorBlobContainerUrlAsync();
    }

    private bool IsAlvedorClient()
    {
        // The comparison ignores case under the current culture, so "Solution-App" also counts as
        // one of the two central clients.
        return string.Equals(_benutzerContext.ClientId, "solution-app", StringComparison.CurrentCultureIgnoreCase)
               || string.Equals(_benutzerContext.ClientId, "mobiler-monteur", StringComparison.CurrentCultureIgnoreCase);
    }

    private async Task<Uri> CreateAlvedorBlobContainerUrlAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(CreateAlvedorBlobContainerUrlAsync));

        var hardwareToken = await _keycloakConnector.GetHardwareparameterTokenAsync(Scopes);
        var url = BuildAzureConnectionServiceUrl();
            
        // A null response aborts with an exception; a non-null string that is not an absolute URI
        // makes the Uri constructor throw instead.
        var centralConnectString = await _httpConnect.GetAsync<string>(url, hardwareToken) ??
                                   throw new AlvedorInvalidOperationException(
                                       "Es konnte kein Austauschcontainer auf Azure erstellt werden.");
        return new Uri(centralConnectString);
    }

    private string BuildAzureConnectionServiceUrl()
    {
        _logger.LogTrace("{Method} ()", nameof(BuildAzureConnectionServiceUrl));

        var alvedorAzureConnectTarget =
            _configuration.GetValue<string>("CentralTargets:AlvedorAzureConnect", "alvedor-azureconnect");
        // Both the template and the target come from configuration with defaults; with neither
        // setting present, the constant template is filled with "alvedor-azureconnect".
        var url = string.Format(_configuration.GetValue("CentralTargets:AzureConnectUrlTemplate", AzureConnectionUrlTemplateGetAlvedorAzureConnection), alvedorAzureConnectTarget);
        return url;
    }

    private async Task<Uri> CreateOnPremiseBlobContainerUrlAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(CreateOnPremiseBlobContainerUrlAsync));

        var connection = _configuration.GetValue<string>("Azure:Connection");
        if (string.IsNullOrEmpty(connection))
        {
            throw new AlvedorServerConfigurationException(
                "Der Connectionstring zum Azure Storage wurde nicht konfiguriert.");
        }
        var blobServiceClient = _azureServiceClientFactory.CreateBlobServiceClient(connection);

        var containerName = CreateContainerNameByClientId();
        var containerClient = blobServiceClient.GetBlobContainerClient(containerName);
        // The first request for a client id creates its container; later calls find it existing
        // and reuse it.
        await containerClient.CreateIfNotExistsAsync();
        // The client can sign a SAS only when it holds the account's shared key, so a connection
        // string without an account key ends in this exception.
        if (!containerClient.CanGenerateSasUri)
        {
            throw new AlvedorInvalidOperationException(
                "Für den Azure-Austausch-Ordner \"" + containerName + "\" konnte keine Url erzeugt werden.");
        }
        var sasUri = containerClient.GenerateSasUri(BlobContainerSasPermissions.All, Expiration);
        return sasUri;
    }

    private string CreateContainerNameByClientId()
    {
        // Container names must be lower case, so a ClientId of "Werkstatt" gives "werkstatt" and a
        // null ClientId gives the shared "kwpexchange" container.
        return (_benutzerContext.ClientId ?? "kwpexchange").ToLower(_cultureService.CurrentCulture);
    }

    /// <summary>
    /// Evaluated on each read, so every SAS URI stays valid for one day from the moment it is
    /// generated.
    /// </summary>
    DateTimeOffset Expiration => DateTimeOffset.Now.AddDays(1);
}
