/*
 * Link between a maintenance order and a physical plant, holding one object reference to each
 * side.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieWartungAnlage
    {
        public RegieWartung Regie { get; set; }
        public PhysicalAnlageBase Anlage { get; set; }
    }
}
