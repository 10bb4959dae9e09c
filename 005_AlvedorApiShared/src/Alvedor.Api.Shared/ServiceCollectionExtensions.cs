using Alvedor.Api.Shared.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Linq;

namespace Alvedor.Api.Shared;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAlvedorSharedComponents(this IServiceCollection services)
    {
        services.TryAddSingleton<IServiceSettings, ServiceSettings>();
        services.AddSingleton<IAlvedorServiceProviderFactory, AlvedorServiceProviderFactory>();

        return services;
    }

    public static IServiceCollection AddEnumerable<T>(this IServiceCollection services, ServiceLifetime lifetime)
    {
        foreach (var type in typeof(T).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).ToArray())
        {
            services.Add(new ServiceDescriptor(typeof(T), type, lifetime));
        }

        return services;
    }
}
