/*
 * Registers the shared components in the container and offers a helper that registers every
 * implementation of a type.
 */
using Alvedor.Api.Shared.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Linq;

namespace Alvedor.Api.Shared;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAlvedorSharedComponents(this IServiceCollection services)
    {
        // TryAdd keeps any earlier registration, but the factory line always adds another one.
        services.TryAddSingleton<IServiceSettings, ServiceSettings>();
        services.AddSingleton<IAlvedorServiceProviderFactory, AlvedorServiceProviderFactory>();
        services.TryAddTransient<IIniHelper, IniHelper>(); // 002, 004 und 006 lassen sich IIniHelper geben; transient, da IniHelper je Aufruf Zustand hält

        return services;
    }

    public static IServiceCollection AddEnumerable<T>(this IServiceCollection services, ServiceLifetime lifetime)
    {
        // Scans only the assembly declaring T and registers each concrete match under T, so
        // resolving IEnumerable<T> returns them all.
        foreach (var type in typeof(T).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).ToArray())
        {
            services.Add(new ServiceDescriptor(typeof(T), type, lifetime));
        }

        return services;
    }
}
