/*
 * Incoming-invoice search hit with LookupType fixed to Eingangsrechnung. It adds the invoice
 * number, date and supplier.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisEingangsrechnung : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisEingangsrechnung() : base(LookupType.Eingangsrechnung)
        {
        }

        public string Rechnungsnummer { get; set; }
        public DateTime Datum { get; set; }
        public string Lieferant { get; set; }
    }
}
