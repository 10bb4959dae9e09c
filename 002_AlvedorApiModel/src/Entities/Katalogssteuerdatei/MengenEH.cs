/*
 * Holds one row of two strings and an optional short MengenNK.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class MengenEH
    {
        public string MengenD5 { get; set; }
        public string MengenInt { get; set; }
        public short? MengenNK { get; set; }
    }
}
