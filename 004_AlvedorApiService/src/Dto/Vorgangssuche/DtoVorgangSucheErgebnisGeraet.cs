/*
 * Device search hit with LookupType fixed to Geraet. It adds its GeraetStatus and the text of whom
 * it is issued to.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisGeraet : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisGeraet() : base(LookupType.Geraet)
        {
        }

        public GeraetStatus Status { get; set; }
        public string AusgegebenAn { get; set; }
    }
}
