/*
 * Stores one rights entry as numbers for a user id, with an optional Gruppenrecht flag that may
 * also be null.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogRechte
    {
        public int Id { get; set; }
        public int RechteId { get; set; }
        public int BenutzerId { get; set; }
        public bool? Gruppenrecht { get; set; }
        public int Recht { get; set; }
    }
}
