/*
 * Interval subtype tied through Anlage to a single WartungAnlage plant.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public class WartungIntervalleAnlage : WartungIntervalle
    {
        public WartungAnlage Anlage { get; set; }
    }
}
