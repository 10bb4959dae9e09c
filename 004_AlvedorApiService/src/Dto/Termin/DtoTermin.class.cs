/*
 * Full appointment record on top of the id and time range from DtoTerminBase: texts, address, type
 * and status ids, reminder settings, origin kind and id, plant kind and participants.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTermin : DtoTerminBase
    {
        public string Vorgangsnr { get; set; }
        public string Betreff { get; set; }
        public string Beschreibung { get; set; }
        public string WartTerminNr { get; set; }
        public DtoAdresse Adresse { get; set; }
        public int TypId { get; set; }
        public int StatusId { get; set; }
        public bool Privat { get; set; }
        public bool Serientermin { get; set; }
        public int? AktivitaetenId { get; set; }
        public DateTime? ErinnerungAm { get; set; }
        public bool Erinnerung { get; set; }
        public Guid? PublishGuid { get; set; }
        public short? Weiterverarbeitet { get; set; }
        public TerminArt? TerminArt { get; set; }
        public string CreateUser { get; set; }
        public HerkunftArt Herkunftsart { get; set; }
        public int HerkunftId { get; set; }
        /// <summary>
        /// Defaults to Anlagenart.Ohne so an appointment without a plant kind still carries a
        /// defined value.
        /// </summary>
        public Anlagenart Anlagenart { get; set; } = Anlagenart.Ohne;
        /// <summary>
        /// Starts as an empty HashSet, so a new appointment has no participants rather than a null
        /// list.
        /// </summary>
        public IEnumerable<DtoTerminTeilnehmer> MontStrgPers { get; set; } = new HashSet<DtoTerminTeilnehmer>();
    }
}
