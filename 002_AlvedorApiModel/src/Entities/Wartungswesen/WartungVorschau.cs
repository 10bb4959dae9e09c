/*
 * Preview row for one plant, with its addresses, Brennstoffart, Monteur and department, and a
 * per-month breakdown in Monate.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVorschau
    {
        public string AnlageNr { get; set; }
        public string Bezeichnung { get; set; }
        public string AdresskuerzelAnlage { get; set; }
        public string AdresskuerzelRechnung { get; set; }
        public string Brennstoffart { get; set; }
        public string Monteur { get; set; }
        public int AbteilungNr { get; set; }
        public string Selekt { get; set; }

        /// <summary>
        /// Monate starts as an empty HashSet on every new instance.
        /// </summary>
        public ICollection<WartungVorschauMonat> Monate { get; set; } = new HashSet<WartungVorschauMonat>();

    }
}
