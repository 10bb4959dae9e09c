/*
 * Creates an article context for a catalog, returning the scope that must outlive it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Models.Artikel;

public interface IArtikelDbContextFactory
{
    IServiceScope GetDbContext(string katalog, out IArtikelDbContext context);
}
