/*
 * Interval subtype tied through Anlage to a single WartungGruppenanlage.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public class WartungIntervalleGruppenanlage : WartungIntervalle
    {
        public WartungGruppenanlage Anlage { get; set; }
    }
}
