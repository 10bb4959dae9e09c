/*
 * Stores one access entry for a user id as an integer Typ, a required Gruppenzugang flag and the
 * Zugriff value as free text.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogZugriffe
    {
        public int Id { get; set; }
        public int BenutzerId { get; set; }
        public int Typ { get; set; }
        public bool Gruppenzugang { get; set; }
        public string Zugriff { get; set; }
    }
}
