namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record holding one decimal RohstPreis plus a short RohstType code, instead of separate
/// EK and VK fields.
/// </summary>
public class RohstoffNotierungenHistory
{
    public long Id { get; set; }
    public string? RohstKuerzel { get; set; }
    public decimal? RohstPreis { get; set; }
    public short? RohstType { get; set; }
    public DateTime? GeaendertAm { get; set; }
    public string? GeaendertDurch { get; set; }
}
