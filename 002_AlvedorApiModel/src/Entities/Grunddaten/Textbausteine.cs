/*
 * Data-only record with no int key property. It holds a nullable string TextKey, text fields, a
 * short code, a nullable int directory id and create and edit audit fields.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Grunddaten;

public class Textbausteine
{
    public string? TextKey { get; set; }
    public string? Beschreibung { get; set; }
    public string? Text { get; set; }
    public short? Kennung { get; set; }
    public string? BenutzerId { get; set; }
    public int? VerzeichnisId { get; set; }
    public string? CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
    public string? EditUser { get; set; }
    public DateTime? EditDate { get; set; }
    /// <summary>
    /// The initializer sets Vorgangsart to Mahnung on every new instance, so it is null only when
    /// something assigns null explicitly.
    /// </summary>
    public TextbausteinVorgangsArt? Vorgangsart { get; set; } = TextbausteinVorgangsArt.Mahnung;
}
