/*
 * One settings entry: a required string Schluessel with an optional string Wert.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class HptlEinstellungen
{
    public string Schluessel { get; set; } = null!;
    public string? Wert { get; set; }
}
