/*
 * Specializes MontJournPos for item rows. The constructor sets Positionsart to Position, and
 * PositionKennzeichen translates between an enum and the two letter columns PosSaSZ and PosZsKZ.
 * Reading ignores case through ToUpper, and PosZsKZ only counts when PosSaSZ is A. Writing stores
 * upper-case letters, so a value read back after a set maps to the same enum member.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal
{
    public class MontJournPosPosition : MontJournPos
    {
        public MontJournPosPosition()
        {
            Positionsart = Positionsart.Position;
        }

        public PosPositionKennzeichen? PositionKennzeichen
        {
            get
            {
                // Example: PosSaSZ "a" with PosZsKZ "k" gives Kulanz. "a" with PosZsKZ null or "X"
                // falls through to Alternativ. "N" gives Normal whatever PosZsKZ holds. Null or an
                // unmatched letter such as "Z" gives null.
                return
                    PosSaSZ?.ToUpper() switch
                        {
                            "A" =>
                                (PosZsKZ?.ToUpper()) switch
                                    {
                                        "G" => PosPositionKennzeichen.Garantie,
                                        "B" => PosPositionKennzeichen.EventualOhnePreis,
                                        "K" => PosPositionKennzeichen.Kulanz,
                                        _ => PosPositionKennzeichen.Alternativ,
                                    },
                            "N" => PosPositionKennzeichen.Normal,
                            "U" => PosPositionKennzeichen.Unterposition,
                            "D" => PosPositionKennzeichen.Dummy,
                            "E" => PosPositionKennzeichen.EventualMitPreis,
                            _ => null,
                        };
            }
            set
            {
                // Clearing first keeps a stale second letter from surviving a change; going from
                // Garantie to Normal would otherwise leave "G" in PosZsKZ.
                PosZsKZ = null;
                switch (value)
                {
                    case PosPositionKennzeichen.Garantie:
                        PosZsKZ = "G";
                        PosSaSZ = "A";
                        break;

                    case PosPositionKennzeichen.EventualOhnePreis:
                        PosZsKZ = "B";
                        PosSaSZ = "A";
                        break;

                    case PosPositionKennzeichen.Kulanz:
                        PosZsKZ = "K";
                        PosSaSZ = "A";
                        break;

                    case PosPositionKennzeichen.Alternativ:
                        PosSaSZ = "A";
                        break;

                    case PosPositionKennzeichen.Normal:
                        PosSaSZ = "N";
                        break;

                    case PosPositionKennzeichen.Unterposition:
                        PosSaSZ = "U";
                        break;

                    case PosPositionKennzeichen.Dummy:
                        PosSaSZ = "D";
                        break;

                    case PosPositionKennzeichen.EventualMitPreis:
                        PosSaSZ = "E";
                        break;

                    // Null, or any enum value not listed above, clears both columns, which the
                    // getter then reads back as null.
                    default:
                        PosSaSZ = null;
                        break;
                }
            }
        }
    }
}
