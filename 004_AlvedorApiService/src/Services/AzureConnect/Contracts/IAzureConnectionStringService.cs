/*
 * Declares an async getter returning the Azure connection string as a Uri.
 */
namespace Alvedor.Api.Service.Services.AzureConnect.Contracts
{
    public interface IAzureConnectionStringService
    {
        Task<Uri> GetConnectionStringAsync();
    }
}
