/*
 * One level of a warehouse structure, keyed by StrukturId and placed in a Lager by LagerId.
 * TEVerwaltung is non-nullable and starts false.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class LagerStruktur
{
    public string StrukturId { get; set; } = null!;
    public int? LagerId { get; set; }
    public int? Ebene { get; set; }
    public string? Struktur { get; set; }
    public string? Beschreibung { get; set; }
    public DateTime? AnlageAm { get; set; }
    public string? AnlageDurch { get; set; }
    public bool TEVerwaltung { get; set; }
}
