/*
 * Pairs a user's login short code with that user's number of activities.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoBenutzerNachFilter
    {
        public string Anmeldekuerzel { get; set; }
        public int AnzahlAktivitaeten { get; set; }
    }
}
