/*
 * Joins two intervals by their ids. Its configuration makes only the secondary one reachable
 * through Intervall.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public class WartungIntervalleLink
    {
        public int Id { get; set; }
        public int PrimaryIntervallId { get; set; }
        public int SecondaryIntervallId { get; set; }

        public WartungIntervalle Intervall { get; set; }
    }
}
