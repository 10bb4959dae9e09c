/*
 * Maps a client id string to the name of a program module.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    internal interface IClientLicensemodulMapper
    {
        string MapToProgramModule(string clientId);
    }
}
