/*
 * Work-time report search hit. The constructor fixes LookupType to Arbeitszeitbericht, and the hit
 * adds the staff name, date and order number.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisArbeitszeitbericht : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisArbeitszeitbericht() : base(LookupType.Arbeitszeitbericht)
        {
        }

        public string PersonalName { get; set; }
        public DateTime Datum { get; set; }
        public string Auftragsnummer { get; set; }
    }
}
