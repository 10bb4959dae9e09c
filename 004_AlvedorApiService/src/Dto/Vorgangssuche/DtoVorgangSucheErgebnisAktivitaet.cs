/*
 * Activity search hit with LookupType fixed to Adresse's sibling value Aktivitaet, adding text
 * fields for address, kind, main process and who is responsible.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisAktivitaet : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisAktivitaet() : base(LookupType.Aktivitaet)
        {
        }

        /// <summary>
        /// JsonIgnore plus internal keep this id out of the serialized result; only code in the
        /// same assembly can read it.
        /// </summary>
        [JsonIgnore] internal int AktivitaetId { get; set; }

        public string Hauptadresse { get; set; }
        public string Art { get; set; }
        public string Hauptvorgang { get; set; }
        public string Zustaendig { get; set; }
    }
}
