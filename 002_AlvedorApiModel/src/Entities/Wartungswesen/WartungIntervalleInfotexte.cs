/*
 * Holds one row pairing an IntervallId with an optional TextKey.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungIntervalleInfotexte
{
    public int Id { get; set; }
    public int IntervallId { get; set; }
    public string? TextKey { get; set; }
}
