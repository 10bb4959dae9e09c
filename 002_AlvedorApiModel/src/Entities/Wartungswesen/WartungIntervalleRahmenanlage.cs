/*
 * Interval subtype tied through Anlage to a single WartungRahmenanlage.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public class WartungIntervalleRahmenanlage : WartungIntervalle
    {
        public WartungRahmenanlage Anlage { get; set; }
    }
}
