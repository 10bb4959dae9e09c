/*
 * Offer search hit whose constructor fixes LookupType to Angebot. It adds the date, AdrNrGes, the
 * order number and the status as text.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisAngebot : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisAngebot() : base(LookupType.Angebot)
        {
        }

        public DateTime Datum { get; set; }
        public string AdrNrGes { get; set; }
        public string Auftragsnummer { get; set; }
        public string Status { get; set; }
    }
}
