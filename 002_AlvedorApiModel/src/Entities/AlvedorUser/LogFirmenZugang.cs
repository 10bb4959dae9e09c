/*
 * Joins one LogBenutzer to one LogFirmen and holds each both as an int key and as a reference,
 * which code must set consistently.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogFirmenZugang
    {
        public int Id { get; set; }
        public int BenutzerId { get; set; }
        public LogBenutzer Benutzer { get; set; }
        public int FirmenId { get; set; }
        public LogFirmen Firma { get; set; }
    }
}
