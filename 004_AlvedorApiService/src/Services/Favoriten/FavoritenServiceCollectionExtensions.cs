/*
 * Registers the favourites services. The configure delegate fills one FavoritenSettings object at
 * once, that object is registered as the singleton IFavoritenSettings, and IFavoritenService gets
 * a new FavoritenService per scope.
 */
using Alvedor.Api.Service.Services.Favoriten.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Services.Favoriten;

internal static class FavoritenServiceCollectionExtensions
{
    internal static IServiceCollection AddFavoritenServices(this IServiceCollection services, Action<FavoritenSettings> configure)
    {
        var settings = new FavoritenSettings();
        configure(settings);

        return services
            .AddSingleton<IFavoritenSettings>(settings)
            .AddScoped<IFavoritenService, FavoritenService>();
    }
}
