/*
 * Links a sub-activity, by key and id, to the id of its main activity.
 */
namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoHauptaktivitaet
    {
        public string UnterAktivitaetenKey { get; set; }

        public int HauptAktivitaetenId { get; set; }

        public int UnterAktivitaetenId { get; set; }
    }
}
