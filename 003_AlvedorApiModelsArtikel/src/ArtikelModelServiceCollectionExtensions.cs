/*
 * Registers the article context factory and the catalog connection-string builder as scoped
 * services; their own dependencies must also be registered in the container for resolution to
 * succeed.
 */
using Alvedor.Api.Models.Artikel.Services;
using Alvedor.Api.Models.Artikel.Services.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Models.Artikel;

public static class ArtikelModelServiceCollectionExtensions
{
    public static IServiceCollection AddAlvedorArtikelModel(this IServiceCollection services) =>
        services.AddScoped<IArtikelDbContextFactory, ArtikelDbContextFactory>()
            .AddScoped<IArtikelDbConnectionStringBuilder, ArtikelDbConnectionStringBuilder>();
}
