/*
 * Address search hit. The constructor fixes LookupType to Adresse, and the hit adds postcode, town
 * and Adressart.
 */
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisAdresse : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisAdresse() : base(LookupType.Adresse)
        {
        }

        public string Plz { get; set; }
        public string Ort { get; set; }
        public Adressart Adressart { get; set; }
    }
}
