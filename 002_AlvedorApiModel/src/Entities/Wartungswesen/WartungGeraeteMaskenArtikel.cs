/*
 * Holds one item row with its own Id, a GeraeteMaskenId of the same name and type as
 * WartungGeraeteMasken.GeraeteMaskenId, text fields and a decimal Menge.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungGeraeteMaskenArtikel
{
    public int Id { get; set; }
    public int GeraeteMaskenId { get; set; }
    public GeraeteArtikelart Artikelart { get; set; }
    public string? Artikelnummer { get; set; }
    public string? Kurztext1 { get; set; }
    public string? Kurztext2 { get; set; }
    public string? Mengeneinheit { get; set; }
    public decimal Menge { get; set; }
}
