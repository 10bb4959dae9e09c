/*
 * Extends DtoTermin with ODV fields: MontJournId, Hauptmonteur, creation and edit timestamps, the
 * editing user and an address abbreviation.
 */
using System;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoOdvTermin : DtoTermin
    {
        public int? MontJournId { get; set; }

        /// <summary>
        /// Hauptmonteur (registerkarte Angebot)
        /// </summary>
        public int? Hauptmonteur { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? EditDate { get; set; }

        public string EditUser { get; set; }

        public string Adresskuerzel { get; set; }
    }
}
