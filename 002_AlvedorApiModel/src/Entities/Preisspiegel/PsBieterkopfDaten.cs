/*
 * Links one PsBietergruppen to one PsBieterkopf; both ids are nullable, so either side may be
 * unset.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel
{
#nullable disable
    public partial class PsBietergruppeBieterkopf
    {
        public int Id { get; set; }
        public int? GruppenId { get; set; }
        public int? BieterKopfId { get; set; }

        public PsBietergruppen Bietergruppe { get; set; }
        public PsBieterkopf Bieterkopf { get; set; }
    }
}
