/*
 * Attaches a Selekt string to a maintenance order, as a plain reference plus text.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieWartungAnlageSelekt
    {
        public RegieWartung Regie { get; set; }
        public string Selekt { get; set; }
    }
}
