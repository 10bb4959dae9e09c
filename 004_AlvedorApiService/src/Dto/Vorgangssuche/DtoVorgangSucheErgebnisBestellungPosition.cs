/*
 * Search hit for an order position, with LookupType fixed to BestellungPosition. It adds Katalog
 * and the order number.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisBestellungPosition : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisBestellungPosition() : base(LookupType.BestellungPosition)
        {
        }

        public string Katalog { get; set; }
        public string Auftragsnummer { get; set; }
    }
}
