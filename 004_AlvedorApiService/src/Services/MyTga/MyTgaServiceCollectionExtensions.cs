/*
 * Registers the three MyTga service implementations against their interfaces with scoped lifetime,
 * so each dependency-injection scope gets one instance of each.
 */
using Alvedor.Api.Service.Services.MyTga.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Services.MyTga;

internal static class MyTgaServiceCollectionExtensions
{
    public static IServiceCollection AddMyTgaServices(this IServiceCollection services)
    {
        return services
            .AddScoped<IProjektService, ProjektService>()
            .AddScoped<IRegieService, RegieService>()
            .AddScoped<IWartungService, WartungService>();
    }
}
