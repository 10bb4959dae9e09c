/*
 * Groups three Azure exchange contracts: validating a file name before insertion, getting the
 * exchange connection Uri, and an internal factory that builds Blob service and container clients.
 */
using Azure.Storage.Blobs;

namespace Alvedor.Api.Service.Services.AzureConnect.Contracts
{
    public interface IAzureExchangeFilenameService
    {
        void EnsureFilenameToInsertValid(string dateiname);
    }

    public interface IAzureExchangeService
    {
        Task<Uri> GetConnectionStringAsync();
    }

    internal interface IAzureServiceClientFactory
    {
        BlobServiceClient CreateBlobServiceClient(string connection);
        BlobContainerClient CreateBlobContainerClient(Uri containerUri);
    }
}
