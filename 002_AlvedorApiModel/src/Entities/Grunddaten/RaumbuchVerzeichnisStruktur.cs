namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record keyed by the long IdVz. Its ParentId is a nullable int, not a long, and Picture
/// is an optional byte array.
/// </summary>
public class RaumbuchVerzeichnisStruktur
{
    public long IdVz { get; set; }
    public string? MaskeVorgangsnummer { get; set; }
    public int? ParentId { get; set; }
    public string? RaumbuchKey { get; set; }
    public string? RaumbuchKeyGes { get; set; }
    public string? RaumbuchBez { get; set; }
    public byte[]? Picture { get; set; }
}
