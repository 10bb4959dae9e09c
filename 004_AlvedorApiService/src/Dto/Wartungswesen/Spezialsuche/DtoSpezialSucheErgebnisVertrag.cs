/*
 * Holds one contract hit of a special maintenance search. Apart from the strings, every field is
 * nullable, so a missing date, amount, flag or month number stays null instead of a default such
 * as 0 or false.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche
{
    public class DtoSpezialSucheErgebnisVertrag : DtoSpezialSucheErgebnisBase
    {
        public string Nummer { get; set; }
        public string Bezeichnung { get; set; }
        public string Beschreibung { get; set; }
        public DateTime? Datum { get; set; }
        public DateTime? Beginn { get; set; }
        public DateTime? Ende { get; set; }
        public decimal? Betrag { get; set; }
        public decimal? BetragZuvor { get; set; }
        public DateTime? LetztePreisaenderung { get; set; }
        public DateTime? Wiedervorlage { get; set; }
        /// <summary>
        /// This is a bool?, so it has three states: true, false, or not set.
        /// </summary>
        public bool? VertragZurueck { get; set; }
        public int? Rechnungsmonat { get; set; }
        public int? Rechnungszyklus { get; set; }
        public string Selekt { get; set; }
    }
}
