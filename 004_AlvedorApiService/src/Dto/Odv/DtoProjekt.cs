/*
 * Summarizes an ODV project by number, name, address, customer name, dates, order status and order
 * sum.
 */
using System;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoProjekt
    {
        public string ProjektNr { get; set; }

        public string Bezeichnung { get; set; }

        /// <summary>
        /// Adressnummer
        /// </summary>
        public string ProjektAdr { get; set; }

        public string AdrName { get; set; }

        /// <summary>
        /// Read-only alias of ProjektAdr. Newtonsoft writes get-only properties too, so JSON
        /// carries the address number under both names.
        /// </summary>
        public string AdrNrGes => ProjektAdr;

        public DateTime? Beginn { get; set; }

        public DateTime? Fertigstellung { get; set; }

        public int AuftragStatus { get; set; }

        public decimal AuftragSumme { get; set; }
    }
}
