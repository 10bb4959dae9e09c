using Alvedor.Api.Model.Values.Artikel;

namespace Alvedor.Api.Service.Dto.Artikel;

/// <summary>
/// Ein Eintrag eines Artikelverzeichnisses: ein einzelner Artikel oder ein Bereich "von|bis" eines Katalogs.
/// </summary>
public class DtoArtikelVerzeichnisDetails
{
    public int IdDetails { get; set; }

    /// <summary>Id des Verzeichnisses, zu dem der Eintrag gehört.</summary>
    public int? FkIdVz { get; set; }

    /// <summary>
    /// Either a single article number or a range written as "von|bis", for example "100|199".
    /// </summary>
    public string Bezugsnummer { get; set; }

    public Bezugart? Bezugsart { get; set; }

    public string Bezugkatalog { get; set; }

    public string Beschreibung { get; set; }
}
