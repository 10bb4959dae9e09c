/*
 * Holds one settings row. Its key Id is a float, as are Connect and Schnittstelle, so equality
 * comparisons on them follow floating-point rules. Six path strings sit side by side as separate
 * properties rather than in a collection.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class Basis
    {
        public float Id { get; set; }
        public float? Connect { get; set; }
        public string ODBCZugriff { get; set; }
        public string KATAktiv { get; set; }
        public string KATKurzel { get; set; }
        public float? Schnittstelle { get; set; }
        public string SchPfad1 { get; set; }
        public string SchPfad2 { get; set; }
        public string SchPfad3 { get; set; }
        public string SchPfad4 { get; set; }
        public string SchPfad5 { get; set; }
        public string SchPfad6 { get; set; }
        public bool Bildubergabe { get; set; }
        public string BasisWahrung { get; set; }
        public string LandesWahrung { get; set; }
    }
}
