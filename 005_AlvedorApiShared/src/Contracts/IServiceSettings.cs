/*
 * Settings naming the running service and its relay server URI.
 */
namespace Alvedor.Api.Shared.Contracts;

public interface IServiceSettings
{
    string? CurrentServiceName { get; set; }
    string? CurrentRelayServerUri { get; set; }
}
