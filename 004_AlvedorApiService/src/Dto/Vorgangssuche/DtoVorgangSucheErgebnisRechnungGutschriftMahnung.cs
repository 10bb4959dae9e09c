/*
 * One hit type serves several result kinds. Unlike its siblings, its constructor takes the
 * LookupType from the caller, so the creator decides which kind each instance is.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisRechnungGutschriftMahnung : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisRechnungGutschriftMahnung(LookupType lookupType) : base(lookupType)
        {
        }

        public string Rechnungsadresse { get; set; }
        public string Auftragsnummer { get; set; }
        public int Mahnstatus { get; set; }
    }
}
