/*
 * Declares a small type family and checks that AddEnumerable registers each concrete implementer
 * of the interface with the given lifetime, so all of them resolve as one sequence.
 */
using System.Linq;
using Alvedor.Api.Shared;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Shared.Tests;

public class ServiceCollectionExtensionsTests
{
    public interface IBeispielDienst;

    public class DienstA : IBeispielDienst;

    public class DienstB : IBeispielDienst;

    /// <summary>
    /// Implements IBeispielDienst only through DienstA, yet it is expected as a registration of its
    /// own.
    /// </summary>
    public class DienstAbgeleitet : DienstA;

    /// <summary>
    /// Abstract, so it must not be resolved, just like KeinDienst, which lacks the interface.
    /// </summary>
    public abstract class DienstAbstrakt : IBeispielDienst;

    public class KeinDienst;

    [Theory]
    [InlineData(ServiceLifetime.Scoped)]
    [InlineData(ServiceLifetime.Singleton)]
    public void AddEnumerable_registriert_jede_konkrete_Implementierung(ServiceLifetime lifetime)
    {
        var services = new ServiceCollection().AddEnumerable<IBeispielDienst>(lifetime);

        // The collection starts empty, so this checks every descriptor AddEnumerable added.
        Assert.All(services, d => Assert.Equal(lifetime, d.Lifetime));
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        // Names are sorted so the assertion does not depend on registration order.
        var typen = scope.ServiceProvider.GetServices<IBeispielDienst>().Select(d => d.GetType().Name).OrderBy(n => n);
        Assert.Equal(new[] { nameof(DienstA), nameof(DienstAbgeleitet), nameof(DienstB) }, typen);
    }
}
