/*
 * Article master data keyed by LagerNr, with the stock rows for that article in
 * ArtikelQuantifikationen, which starts as an empty set.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class HptlLagerArtikelQualifikation
{
    public HptlLagerArtikelQualifikation()
    {
        ArtikelQuantifikationen = new HashSet<HptlLagerArtikelQuantifikation>();
    }

    public string LagerNr { get; set; } = null!;
    public string? Kurztext1 { get; set; }
    public string? Kurztext2 { get; set; }
    public string? Einheit { get; set; }

    public ICollection<HptlLagerArtikelQuantifikation> ArtikelQuantifikationen { get; set; }
}
