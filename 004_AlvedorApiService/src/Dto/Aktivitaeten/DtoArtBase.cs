/*
 * Core activity-type fields: id, and a name sent as "bezeichnung". The background colour is held
 * as an int and sent under "hintergrundFarbe" as the ConvertColorCode array. It also carries the
 * appointment flags and a right level.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Shared.Dto.Recht;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoArtBase
    {
        public int ArtId { get; set; }

        [JsonProperty("bezeichnung")]
        public string Art { get; set; }

        [JsonIgnore]
        public int? HintergrundFarbe { get; set; }

        [JsonProperty("hintergrundFarbe")]
        public int[] HintergrundFarbeRgb => HintergrundFarbe.ConvertColorCode();

        public bool IsTermin { get; set; }
        public ArtTerminAktivitaet? TerminAktivitaet { get; set; }
        public RechtLevel Recht { get; set; }
    }
}
