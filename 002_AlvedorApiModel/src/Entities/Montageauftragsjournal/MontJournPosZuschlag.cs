/*
 * Specializes MontJournPos for rows of kind Zuschlag; its only logic of its own is setting
 * Positionsart on construction.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal
{
    public class MontJournPosZuschlag : MontJournPos
    {
        public MontJournPosZuschlag()
        {
            Positionsart = Positionsart.Zuschlag;
        }
    }
}
