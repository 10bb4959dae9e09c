/*
 * An appointment with its time span, process data, address, process kind and participant list.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Termine;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoMontStrgTermin
    {
        public int TerminId { get; set; }

        public DateTime? TerminVon { get; set; }

        public DateTime? TerminBis { get; set; }

        public string Vorgangsnr { get; set; }

        public string Betreff { get; set; }

        public string Beschreibung { get; set; }

        public string WartTerminNr { get; set; }

        public DtoAdresse Adresse { get; set; }

        public Vorgangsart Vorgangsart { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new instance takes participants without a null check,
        /// though the public setter can still replace it with null.
        /// </summary>
        public ICollection<DtoMontStrgPers> MontStrgPers { get; set; } = new List<DtoMontStrgPers>();
    }
}
