/*
 * Internal contract reporting asynchronously whether custom address presentation is switched on.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    internal interface ICustomConfigurationService
    {
		Task<bool> GetCustomAdressDarstellungAsync();
	}
}
