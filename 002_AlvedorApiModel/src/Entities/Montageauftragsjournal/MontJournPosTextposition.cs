/*
 * Specializes MontJournPos for text rows. The constructor sets Positionsart to TextPosition, and
 * TextKennzeichen maps the string column PosTexKZ to PosTextKennzeichen through the enum's integer
 * value.
 */
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal
{
    public class MontJournPosTextposition : MontJournPos
    {
        public MontJournPosTextposition()
        {
            Positionsart = Positionsart.TextPosition;
        }

        public PosTextKennzeichen TextKennzeichen
        {
            get
            {
                // Null or empty PosTexKZ reads as Immer. Digits such as "2" are cast to the enum
                // as they are, and any other text throws ArgumentOutOfRangeException.
                if (string.IsNullOrEmpty(PosTexKZ))
                {
                    return PosTextKennzeichen.Immer;
                }
                else if (int.TryParse(PosTexKZ, out int kzVal))
                {
                    return (PosTextKennzeichen)kzVal;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(PosTexKZ), PosTexKZ, "TextKennzeichen konnte nicht bestimmt werden.");
                }
            }
            // Stores the enum's number as text; for example, a member whose value is 3 becomes
            // "3", which the getter parses back.
            set
            {
                PosTexKZ = $"{((int)value)}";
            }
        }
    }
}
