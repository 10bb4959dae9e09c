/*
 * Full activity type. It adds to DtoArtBase a text colour, a default subject, labels for twenty
 * user fields, formats for the first ten, a form path and a checklist switch. The colour is held
 * as a nullable int and sent to clients as the int array from ConvertColorCode.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;
using Alvedor.Api.Service.Extensions;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoArt : DtoArtBase
    {
        /// <summary>
        /// Ignored by JSON, so the raw int neither leaves nor enters through serialization, and
        /// TextFarbeRgb takes over its JSON name.
        /// </summary>
        [JsonIgnore]
        public int? TextFarbe { get; set; }

        /// <summary>
        /// Computed from TextFarbe via ConvertColorCode on every read and written under the key
        /// TextFarbe. It has no setter, so incoming JSON cannot set the colour through it.
        /// </summary>
        [JsonProperty("TextFarbe")]
        public int[] TextFarbeRgb => TextFarbe.ConvertColorCode();

        public string Betreff { get; set; }
        public string Benutzerfeld1Bezeichnung { get; set; }
        public string Benutzerfeld2Bezeichnung { get; set; }
        public string Benutzerfeld3Bezeichnung { get; set; }
        public string Benutzerfeld4Bezeichnung { get; set; }
        public string Benutzerfeld5Bezeichnung { get; set; }
        public string Benutzerfeld6Bezeichnung { get; set; }
        public string Benutzerfeld7Bezeichnung { get; set; }
        public string Benutzerfeld8Bezeichnung { get; set; }
        public string Benutzerfeld9Bezeichnung { get; set; }
        public string Benutzerfeld10Bezeichnung { get; set; }
        public string Benutzerfeld11Bezeichnung { get; set; }
        public string Benutzerfeld12Bezeichnung { get; set; }
        public string Benutzerfeld13Bezeichnung { get; set; }
        public string Benutzerfeld14Bezeichnung { get; set; }
        public string Benutzerfeld15Bezeichnung { get; set; }
        public string Benutzerfeld16Bezeichnung { get; set; }
        public string Benutzerfeld17Bezeichnung { get; set; }
        public string Benutzerfeld18Bezeichnung { get; set; }
        public string Benutzerfeld19Bezeichnung { get; set; }
        public string Benutzerfeld20Bezeichnung { get; set; }


        /// <summary>
        /// Formats exist only for fields 1–10, which are the string-typed user fields in
        /// DtoAktivitaetParameter. Fields 11–20 wrap bool? there and get labels only.
        /// </summary>
        public BenutzerFeldFormat? Benutzerfeld1Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld2Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld3Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld4Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld5Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld6Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld7Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld8Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld9Format { get; set; }
        public BenutzerFeldFormat? Benutzerfeld10Format { get; set; }

        /// <summary>
        /// Pfad zu einem PfadWsp-Formular
        /// </summary>
        public string FormularPfad { get; set; }
        public bool Checkliste { get; set; }
    }
}
