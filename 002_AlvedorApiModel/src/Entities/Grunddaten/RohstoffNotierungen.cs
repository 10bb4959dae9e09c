namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with a long key, a string code and name, and decimal EK and VK values. Nothing
/// here timestamps changes.
/// </summary>
public class RohstoffNotierungen
{
    public long Id { get; set; }
    public string? RohstKuerzel { get; set; }
    public string? RohstBezeichnung { get; set; }
    public decimal? RohstEK { get; set; }
    public decimal? RohstVK { get; set; }
    public string? RohstBemerkung { get; set; }
    public DateTime? GeaendertAm { get; set; }
    public string? GeaendertDurch { get; set; }
}
