/*
 * Contract subtype whose Anlage is a single WartungAnlage reference.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVertraegeAnlage : WartungVertraege
    {
        public WartungAnlage Anlage { get; set; }
    }
}
