/*
 * Order search hit with LookupType fixed to Bestellung. It carries the order, delivery and
 * commission addresses as text, plus the supplier, order number and subject.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisBestellung : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisBestellung() : base(LookupType.Bestellung)
        {
        }

        public string BestellAdresse { get; set; }
        public string LieferAdresse { get; set; }
        public string KommissionsAdresse { get; set; }
        public string Lieferant { get; set; }
        public string Auftragsnummer { get; set; }
        public string Betreff { get; set; }
    }
}
