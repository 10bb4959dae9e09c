/*
 * Joins one LogBenutzer to one LogGruppen and holds each both as an int key and as a reference,
 * which code must set consistently.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogGruppenZugang
    {
        public int Id { get; set; }
        public int BenutzerId { get; set; }
        public LogBenutzer Benutzer { get; set; }
        public int GruppenId { get; set; }
        public LogGruppen Gruppe { get; set; }
    }
}
