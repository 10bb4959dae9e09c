/*
 * Holds one definition keyed by a short RahmenNr, with every other setting, including
 * RahmenTrennz, kept as a string.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class UBRahmen
    {
        public short RahmenNr { get; set; }
        public string RahmenBez { get; set; }
        public string RahmenVMK { get; set; }
        public string RahmenVorg { get; set; }
        public string RahmenFeld { get; set; }
        public string RahmenVFeld { get; set; }
        public string RahmenVInh { get; set; }
        public string RahmenTrennz { get; set; }
    }
}
