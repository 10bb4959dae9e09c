/*
 * Holds Referenzen, which pair a Nummer with a long LinkId and a ReferenzenTyp, and Vergleich rows
 * with a long Id, an optional short Art and string number fields.
 */
using Alvedor.Api.Model.Values.Referenzdaten;

namespace Alvedor.Api.Model.Entities.Referenzdaten
{
    public class Referenzen
    {
        public string Nummer { get; set; }
        public long LinkId { get; set; }
        public ReferenzenTyp Typ { get; set; }
    }

    public class Vergleich
    {
        public string VerglNr { get; set; }
        public string KatVergl { get; set; }
        public string HptNr { get; set; }
        public byte[] UpsizeTs { get; set; }
        public long Id { get; set; }
        public short? Art { get; set; }
    }
}
