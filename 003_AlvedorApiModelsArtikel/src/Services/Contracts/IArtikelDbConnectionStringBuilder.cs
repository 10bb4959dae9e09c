/*
 * Contract for turning a catalog name into a connection string.
 */
using System.Threading.Tasks;

namespace Alvedor.Api.Models.Artikel.Services.Contracts;

internal interface IArtikelDbConnectionStringBuilder
{
    Task<string> GetConnectionStringAsync(string katalog);
}
