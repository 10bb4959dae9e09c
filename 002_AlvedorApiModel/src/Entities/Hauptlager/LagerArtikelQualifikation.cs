/*
 * Article master data for the warehouse, with no key property and every field nullable.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;

public partial class LagerArtikelQualifikation
{
    public string? LagerNr { get; set; }
    public string? Kurztext1 { get; set; }
    public string? Kurztext2 { get; set; }
    public string? MengenEH { get; set; }
    public int? KoArt { get; set; }
    /// <summary>
    /// These are float while the stock in LagerArtikelQuantifikation is decimal, and C# has no
    /// implicit conversion between the two, so comparisons need a cast.
    /// </summary>
    public float? MinBestand { get; set; }
    public float? MaxBestand { get; set; }
    public string? Infotext { get; set; }
    public double? DPreis { get; set; }
    public string? LagerHinweis { get; set; }
    public string? AdresseGH { get; set; }
    public int? UseSerienNrVerw { get; set; }
    public short? ZustandMK { get; set; }
}
