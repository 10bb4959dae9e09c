/*
 * Specializes MontJournPos for title rows. The constructor sets Positionsart to Titel, and
 * TitelKennzeichen maps the letter columns PosSaSZ and PosZsKZ to a smaller set of states than
 * item rows use. Only A with B, A alone, N and E are recognized.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal
{
    public class MontJournPosTitel : MontJournPos
    {
        public MontJournPosTitel()
        {
            Positionsart = Positionsart.Titel;
        }

        public PosTitelKennzeichen? TitelKennzeichen
        {
            get
            {
                // Reading ignores case. For example, "a" with "b" gives EventualOhnePreis, while
                // "A" with "G" still gives Alternativ because no other second letter is matched.
                // "U" or "D" give null here.
                return
                    PosSaSZ?.ToUpper() switch
                        {
                            "A" =>
                                (PosZsKZ?.ToUpper()) switch
                                    {
                                        "B" => PosTitelKennzeichen.EventualOhnePreis,
                                        _ => PosTitelKennzeichen.Alternativ,
                                    },
                            "N" => PosTitelKennzeichen.Normal,
                            "E" => PosTitelKennzeichen.EventualMitPreis,
                            _ => null,
                        };
            }
            set
            {
                // Cleared first so that changing from EventualOhnePreis to another state leaves no
                // "B" behind in PosZsKZ.
                PosZsKZ = null;
                switch (value)
                {
                    case PosTitelKennzeichen.EventualOhnePreis:
                        PosZsKZ = "B";
                        PosSaSZ = "A";
                        break;

                    case PosTitelKennzeichen.Alternativ:
                        PosSaSZ = "A";
                        break;

                    case PosTitelKennzeichen.Normal:
                        PosSaSZ = "N";
                        break;

                    case PosTitelKennzeichen.EventualMitPreis:
                        PosSaSZ = "E";
                        break;

                    default:
                        PosSaSZ = null;
                        break;
                }
            }
        }
    }
}
