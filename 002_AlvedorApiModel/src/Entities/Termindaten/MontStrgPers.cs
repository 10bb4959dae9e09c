/*
 * Assigns one person to one appointment by PersNr and person kind. It holds both the Termin object
 * and its TerminId, plus a sync date.
 */
namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgPers
    {
        public int Id { get; set; }
        public MontStrgTermine Termin { get; set; }
        public int? TerminId { get; set; }
        public string PersNr { get; set; }
        public Persart? PersArt { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
