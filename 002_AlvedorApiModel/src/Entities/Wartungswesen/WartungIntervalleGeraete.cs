/*
 * Holds one row joining an IntervallId to a GeraeteId, with a WartungGeraete reference.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungIntervalleGeraete
{
    public int Id { get; set; }
    public int IntervallId { get; set; }
    public int GeraeteId { get; set; }
    public WartungGeraete Geraet { get; set; } = null!;
}
