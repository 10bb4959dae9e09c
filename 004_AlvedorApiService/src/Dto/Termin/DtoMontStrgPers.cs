/*
 * One participant of an appointment, given by staff number and kind; both ids are left out of
 * JSON.
 */
using Alvedor.Api.Model.Entities.Termindaten;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoMontStrgPers
    {
        [JsonIgnore]
        public int Id { get; set; }

        [JsonIgnore]
        public int TerminId { get; set; }

        public string PersNr { get; set; }

        public Persart? PersArt { get; set; }
    }
}
