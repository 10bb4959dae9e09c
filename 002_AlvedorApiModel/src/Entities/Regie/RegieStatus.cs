/*
 * Lookup row for an order status, holding a numeric id, display text, a text colour as a string
 * and a sort position.
 */
namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieStatus
    {
        public long Id { get; set; }
        public int? RegieStatusId { get; set; }
        public string RegieStatusText { get; set; }
        public string Textfarbe { get; set; }
        public int? SortIndex { get; set; }
    }
}
