/*
 * Request to create an order, made up of a supplier, a process reference and a description.
 */
namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoBestellungAnlegen
{
    public string Lieferant { get; set; }
    public DtoVorgang Vorgang { get; set; }
    public string Beschreibung { get; set; }
}
