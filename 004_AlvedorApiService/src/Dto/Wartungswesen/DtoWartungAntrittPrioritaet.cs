/*
 * A priority entry made of an Id, a Beschreibung and an optional integer Farbe.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoWartungAntrittPrioritaet
{
    public int Id { get; set; }
    public string Beschreibung { get; set; }
    public int? Farbe { get; set; }
}
