/*
 * Participant reference by personnel number and user short code.
 */
namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminKorrespondierenderTeilnehmer
    {
        public int Personalnummer { get; set; }
        public string Benutzerkuerzel { get; set; }
    }
}
