/*
 * Contract subtype whose Anlage is a WartungGruppenanlage reference.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVertraegeGruppenanlage : WartungVertraege
    {
        public WartungGruppenanlage Anlage { get; set; }
    }
}
