/*
 * Describes a reusable Aufmass formula: ten Variable slots, each paired with the
 * VariableBezeichnung of the same number, a Rechenzeile, and optional Oeffnung and UeberrechnenBis
 * values. The file has no #nullable disable, so its strings follow the project's nullable setting.
 */
namespace Alvedor.Api.Model.Entities.Projekt
{
    public class AufmassFormel
    {
        public int AufmassFormelId { get; set; }
        public string Bezeichnung { get; set; }
        /// <summary>
        /// The slots are fixed at ten; a formula needing an eleventh variable would need new
        /// properties on both sides of the pairing.
        /// </summary>
        public string Variable1 { get; set; }
        public string Variable2 { get; set; }
        public string Variable3 { get; set; }
        public string Variable4 { get; set; }
        public string Variable5 { get; set; }
        public string Variable6 { get; set; }
        public string Variable7 { get; set; }
        public string Variable8 { get; set; }
        public string Variable9 { get; set; }
        public string Variable10 { get; set; }
        public string VariableBezeichnung1 { get; set; }
        public string VariableBezeichnung2 { get; set; }
        public string VariableBezeichnung3 { get; set; }
        public string VariableBezeichnung4 { get; set; }
        public string VariableBezeichnung5 { get; set; }
        public string VariableBezeichnung6 { get; set; }
        public string VariableBezeichnung7 { get; set; }
        public string VariableBezeichnung8 { get; set; }
        public string VariableBezeichnung9 { get; set; }
        public string VariableBezeichnung10 { get; set; }
        public string Rechenzeile { get; set; }
        public bool? Oeffnung { get; set; }
        /// <summary>
        /// This is the only numeric field; every other value is text or a flag.
        /// </summary>
        public double? UeberrechnenBis { get; set; }
    }
}
