/*
 * Registers the five ODV service implementations against their interfaces with scoped lifetime, so
 * each resolves once per scope.
 */
using Alvedor.Api.Service.Services.Odv.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Services.Odv;

internal static class OdvServiceCollectionExtensions
{
    public static IServiceCollection AddOdvServices(this IServiceCollection services)
    {
        services.AddScoped<IOdvArbeitszeitService, OdvArbeitszeitService>();
        services.AddScoped<IOdvPersonalbewertungService, OdvPersonalbewertungService>();
        services.AddScoped<IOdvPersonalService, OdvPersonalService>();
        services.AddScoped<IOdvProjektService, OdvProjektService>();
        services.AddScoped<IOdvTerminService, OdvTerminService>();
        // Returning the same collection lets callers chain further registrations.
        return services;
    }
}
