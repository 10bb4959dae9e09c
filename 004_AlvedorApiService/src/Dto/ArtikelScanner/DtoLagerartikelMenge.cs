namespace Alvedor.Api.Service.Dto.ArtikelScanner;

/// <summary>Bestand eines Lagerartikels an einem Lagerort (vollständiger Pfad des Lagerorts).</summary>
public class DtoLagerartikelMenge
{
    /// <summary>
    /// Location is stored as one full path string, not as separate location parts.
    /// </summary>
    public string Lagerort { get; set; }

    public decimal Bestand { get; set; }
}
