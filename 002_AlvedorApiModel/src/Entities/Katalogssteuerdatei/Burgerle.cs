/*
 * Holds one row with an int LfdNummer and three string values.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class Burgerle
    {
        public int LfdNummer { get; set; }
        public string Stand { get; set; }
        public string LizenzNr { get; set; }
        public string LizenzName { get; set; }
    }
}
