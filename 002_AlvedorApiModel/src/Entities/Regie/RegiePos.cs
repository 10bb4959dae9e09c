/*
 * Position of an order; it inherits PositionBase and links back to its owning RegieBase.
 */
using Alvedor.Api.Model.Entities.Position;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegiePos : PositionBase
    {
        public RegieBase Regieauftrag { get;  set; }
        public int? FkVertragId { get; set; }
    }
}
