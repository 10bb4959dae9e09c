/*
 * Contract subtype tied through Anlage to one WartungAnlage, whose Vertraege lists it.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public class WartungVertaegeAnlage : WartungVertraege
    {
        public WartungAnlage Anlage { get; set; }
    }
}
