using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Azure.Storage.Blobs;

namespace Alvedor.Api.Service.Services.AzureConnect;

/// <summary>
/// Erzeugt die Clients des Azure Blob Storage (Verbindungszeichenfolge bzw. Container-Url mit SAS).
/// </summary>
internal class AzureServiceClientFactory : IAzureServiceClientFactory
{
    public BlobServiceClient CreateBlobServiceClient(string connection) => new(connection);

    /// <summary>
    /// No credential is passed, so requests are authorized only by the SAS contained in
    /// containerUri.
    /// </summary>
    public BlobContainerClient CreateBlobContainerClient(Uri containerUri) => new(containerUri);
}
