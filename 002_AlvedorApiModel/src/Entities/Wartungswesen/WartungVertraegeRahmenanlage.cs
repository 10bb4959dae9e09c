/*
 * Contract subtype whose Anlage is a WartungRahmenanlage reference.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVertraegeRahmenanlage : WartungVertraege
    {
        public WartungRahmenanlage Anlage { get; set; }
    }
}
