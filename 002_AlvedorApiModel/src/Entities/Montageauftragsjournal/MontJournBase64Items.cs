/*
 * Attachment row of a Montageauftrag that carries the file content as text together with its name,
 * extension, description and creator.
 */
namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Anhang eines Montageauftrags als Base64 (Tabelle MontJournBase64Items); Art ist die AnhangArt
/// </summary>
public class MontJournBase64Items
{
    public int Id { get; set; }
    public int MontJournId { get; set; }
    public MontJourn MontJourn { get; set; }
    public int? Art { get; set; }
    public string DokumentTyp { get; set; }
    /// <summary>
    /// The content is held as Base64 text, which takes four characters for every three bytes.
    /// </summary>
    public string ItemBase64 { get; set; }
    public string ItemBeschreibung { get; set; }
    public string ItemDateiname { get; set; }
    public string ItemEndung { get; set; }
    public short? UebertragungsArt { get; set; }
    public string CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
}
