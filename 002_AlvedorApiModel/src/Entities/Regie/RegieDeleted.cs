/*
 * Record of a deleted order, holding its number, its creation and deletion dates and its
 * department number.
 */
namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieDeleted
    {
        public long PK { get; set; }
        public string ProjNr { get; set; }
        public DateTime? Loeschdatum { get; set; }
        public DateTime? ProjAnlage { get; set; }
        public int AbtNummer { get; set; }
    }
}
