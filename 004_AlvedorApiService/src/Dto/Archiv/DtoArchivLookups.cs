/*
 * Archive lookups. SortierungArchiv maps integer keys to strings and starts as null.
 */
namespace Alvedor.Api.Service.Dto.Archiv;

public class DtoArchivLookups
{
    public IDictionary<int, string> SortierungArchiv { get; set; }
}
