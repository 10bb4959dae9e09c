/*
 * Link row with string Parent and Child values plus a remark.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrVerknuepfungen
    {
        public string? VerknuepfungsKey { get; set; }
        public string? Parent { get; set; }
        public string? Child { get; set; }
        public string? Bemerkung { get; set; }
    }
}
