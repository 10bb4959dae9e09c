using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Model.Extensions;

public static class ServiceProviderExtensions
{
    /// <summary>
    /// Erzeugt einen neuen Scope und holt daraus den <see cref="IAlvedorContext"/>; der Aufrufer gibt den Scope frei.
    /// </summary>
    public static IServiceScope CreateScopedAlvedorContext(this IServiceProvider serviceProvider, out IAlvedorContext context)
    {
        // Disposing the returned scope also disposes the context, so the context must not be used
        // after that.
        var scope = serviceProvider.CreateScope();
        context = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        return scope;
    }
}
