/*
 * Data-only record: an int key, a nullable BemerkungId and one nullable string.
 */
namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

public class RebTextMemo
{
    public int TextMemoId { get; set; }
    public int? BemerkungId { get; set; }
    public string? TextMemo { get; set; }
}
