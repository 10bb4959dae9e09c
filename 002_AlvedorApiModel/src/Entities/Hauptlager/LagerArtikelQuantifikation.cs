/*
 * One stock record of an article, found by LagerNr and StrukturId, with stock and inventory
 * counts, valuation, and the dates of the last stock movements in and out.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class LagerArtikelQuantifikation
{
    public string? LagerIdQuant { get; set; }
    public string? StrukturId { get; set; }
    public string? LagerNr { get; set; }
    public int? TE { get; set; }
    /// <summary>
    /// Amounts here mix decimal, float and double, so arithmetic across them needs explicit casts
    /// between decimal and the floating-point types.
    /// </summary>
    public decimal? LagerBestand { get; set; }
    public decimal? InventurBestand { get; set; }
    public decimal? BewertPreis { get; set; }
    public DateTime? DateLastIn { get; set; }
    public DateTime? DateLastOut { get; set; }
    public DateTime? InventurDatum { get; set; }
    public float? InventurBestandStichtag { get; set; }
    public double? BuchWert { get; set; }
    public string? Info1 { get; set; }
    public string? Info2 { get; set; }
    public string? Info3 { get; set; }
}
