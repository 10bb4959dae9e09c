namespace Alvedor.Api.Service.Dto.Artikel;

/// <summary>
/// Artikelkatalog (Bereich) mit der Anzahl seiner Artikel.
/// </summary>
public class DtoKatalog
{
    public string Kuerzel { get; set; }

    /// <summary>
    /// Number of articles in the catalog Kuerzel.
    /// </summary>
    public long Anzahl { get; set; }
}
