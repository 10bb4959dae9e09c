/*
 * One month of a plant's preview: counts of open, done and planned items, planned hours, amount,
 * and the month's date.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVorschauMonat
    {
        public int Id { get; set; }
        /// <summary>
        /// AnlageNr and Anlage both identify the plant; nothing here keeps them equal.
        /// </summary>
        public string AnlageNr { get; set; }
        public WartungVorschau Anlage { get; set; }
        public int Offen { get; set; }
        public int Erledigt { get; set; }
        public int Geplant { get; set; }
        public decimal PlanStunden { get; set; }
        public decimal Betrag { get; set; }
        public DateTime Datum { get; set; }
    }
}
