/*
 * Carries one article's data as a flat set of settable properties with no logic. String fields
 * start as null. Every price, quantity and cost field is nullable, so an unset value stays
 * distinct from zero.
 */
namespace Alvedor.Api.Service.Dto.Artikel;

public class DtoArtikel
{
    public string Schluessel { get; set; }
    public string Bereich { get; set; }
    public string Artikelnummer { get; set; }
    public string Kurztext1 { get; set; }
    public string Kurztext2 { get; set; }
    public string Mengeneinheit { get; set; }
    /// <summary>
    /// Brutto, Netto, the three Vk prices and SonderEk are decimal?, so null means no value was set
    /// rather than a price of 0.
    /// </summary>
    public decimal? Brutto { get; set; }
    public decimal? Netto { get; set; }
    public string Ean { get; set; }
    public string Matchcode { get; set; }
    public string Hauptwarengruppe { get; set; }
    public string Alternativnummer { get; set; }
    public string Herstellernummer { get; set; }
    public int? Kostenart { get; set; }
    public decimal? PreisPer { get; set; }
    public string Rabattgruppe { get; set; }
    public string Warengruppe { get; set; }
    public decimal? Vk1 { get; set; }
    public decimal? Vk2 { get; set; }
    public decimal? Vk3 { get; set; }
    public decimal? SonderEk { get; set; }
    public string Katalogseite { get; set; }
    public decimal? Arbeitszeit { get; set; }
}
