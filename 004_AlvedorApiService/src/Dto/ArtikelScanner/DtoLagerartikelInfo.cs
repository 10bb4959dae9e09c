/*
 * Mengen starts as an empty sequence, so an item with no stock entries can be enumerated without a
 * null check.
 */
namespace Alvedor.Api.Service.Dto.ArtikelScanner;

/// <summary>Ein Lagerartikel mit seinen Beständen je Lagerort.</summary>
public class DtoLagerartikelInfo
{
    public string LagerNr { get; set; }

    public string Kurztext1 { get; set; }

    public string Kurztext2 { get; set; }

    public string Einheit { get; set; }

    public IEnumerable<DtoLagerartikelMenge> Mengen { get; set; } = [];
}
