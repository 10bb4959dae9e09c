/*
 * Holds one log entry for an installation, tagged with an Anlagenart, a LogbuchArtId and
 * optionally an IntervallId.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoLogbuch
    {
        public int Id { get; set; }
        public string AnlagenNummer { get; set; }
        public Anlagenart Anlagenart { get; set; }
        public DateTime? Datum { get; set; }
        public int LogbuchArtId { get; set; }
        public string Benutzer { get; set; }
        public string Beschreibung { get; set; }
        public string Herkunft { get; set; }
        public string HerkunftId { get; set; }
        /// <summary>
        /// ErfasstDatum is non-nullable and reads DateTime.MinValue if never set, whereas
        /// GeaendertDatum stays null until assigned.
        /// </summary>
        public DateTime ErfasstDatum { get; set; }
        public string ErfasstUser { get; set; }
        public DateTime? GeaendertDatum { get; set; }
        public string GeaendertUser { get; set; }
        public int? IntervallId { get; set; }
    }
}
