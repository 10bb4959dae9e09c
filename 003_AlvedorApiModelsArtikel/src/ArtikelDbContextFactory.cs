/*
 * Builds an article database context for a named catalog inside a fresh dependency injection
 * scope, which supplies the connection-string builder, logger factory, context logger and
 * connection interceptor. The caller gets both scope and context. The context is created with new,
 * so disposing the scope does not dispose it, and the scope should stay alive while the context is
 * in use.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Models.Artikel.Services.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Models.Artikel;

internal class ArtikelDbContextFactory(
    ILogger<ArtikelDbContextFactory> logger,
    IAlvedorServiceProviderFactory alvedorServiceProviderFactory) : IArtikelDbContextFactory
{
    public IServiceScope GetDbContext(string katalog, out IArtikelDbContext context)
    {
        logger.LogTrace("{Method} ({katalog}, {context})", nameof(GetDbContext), katalog, nameof(context));
        var scope = alvedorServiceProviderFactory.ServiceProvider.CreateScope();
        var builder = scope.ServiceProvider.GetRequiredService<IArtikelDbConnectionStringBuilder>();
        // Blocks the calling thread until the catalog lookup finishes; its exception, such as
        // AlvedorDataException for an unknown catalog, is rethrown unwrapped.
        var connectionString = builder.GetConnectionStringAsync(katalog).GetAwaiter().GetResult();
        var loggerFactory = scope.ServiceProvider.GetRequiredService<ILoggerFactory>();

        var dbContextOptionsBuilder = new DbContextOptionsBuilder<ArtikelDbContext>();
        dbContextOptionsBuilder.UseLoggerFactory(loggerFactory);
        dbContextOptionsBuilder.EnableSensitiveDataLogging();
        dbContextOptionsBuilder.EnableDetailedErrors();
        dbContextOptionsBuilder.UseSqlServer(connectionString);

        var contextLogger = scope.ServiceProvider.GetRequiredService<ILogger<ArtikelDbContext>>();
        var interceptor = scope.ServiceProvider.GetRequiredService<IAlvedorConnectionInterceptor>();

        context = new ArtikelDbContext(dbContextOptionsBuilder.Options, contextLogger, interceptor);
        return scope;
    }
}
