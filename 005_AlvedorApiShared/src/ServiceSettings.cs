/*
 * Default in-memory implementation of IServiceSettings, holding both values as plain properties.
 */
using Alvedor.Api.Shared.Contracts;

namespace Alvedor.Api.Shared;

internal class ServiceSettings : IServiceSettings
{
    public string? CurrentServiceName { get; set; }
    public string? CurrentRelayServerUri { get; set; }
}
