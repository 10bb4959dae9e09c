/*
 * Describes a licence bundle, and in DtoBundleContent one app and the count it contains. Inhalt
 * starts as an empty HashSet that compares its entries by reference.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoBundleContent
{
    public string AppName { get; set; }
    public string Name { get; set; }
    public int Anzahl { get; set; }
}

public class DtoBundle
{
    public int Id { get; set; }
    public string BundleName { get; set; }
    public string Beschreibung { get; set; }
    public decimal Preis { get; set; }
    public int TotalCount { get; set; }
    public string Hinweis { get; set; }

    public ICollection<DtoBundleContent> Inhalt { get; set; } = new HashSet<DtoBundleContent>();
}
