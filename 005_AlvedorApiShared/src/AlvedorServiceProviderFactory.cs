/*
 * Holds the IServiceProvider that the container passes in, so other code can reach it through the
 * interface.
 */
using Alvedor.Api.Shared.Contracts;
using System;

namespace Alvedor.Api.Shared;

internal class AlvedorServiceProviderFactory : IAlvedorServiceProviderFactory
{
    public AlvedorServiceProviderFactory(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public IServiceProvider ServiceProvider { get; }
}
