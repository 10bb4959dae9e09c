/*
 * Log entry for a cash sale receipt: number, address, date with the time as a separate string,
 * user, amount given as a float, and register number.
 */
namespace Alvedor.Api.Model.Entities.BarverkaufProtokoll
{
    public class KasseLogBeleg
    {
        public long Id { get; set; }
        public int BelegNr { get; set; }
        public string Adresse { get; set; }
        public System.DateTime? BelegDatum { get; set; }
        public string BelegUhrzeit { get; set; }
        public string UserId { get; set; }
        public float? Gegeben { get; set; }
        public int? KassenNr { get; set; }
    }
}
