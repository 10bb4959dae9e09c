/*
 * Describes one app's licence state: total and used counts, price, whether it can be bought
 * standalone, and hint texts. Nothing here keeps UsedCount within TotalCount.
 */
namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoPwa
{
    public string AppName { get; set; }
    public string Name { get; set; }
    public int TotalCount { get; set; }
    public int UsedCount { get; set; }
    public decimal Price { get; set; }
    public bool CanBeBoughtStandalone { get; set; }
    public bool InsufficientMainLicense { get; set; }
    public string Hinweis { get; set; }
    public string ExtendLicense { get; set; }
}
