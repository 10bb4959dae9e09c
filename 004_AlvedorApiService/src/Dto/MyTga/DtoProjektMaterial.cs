/*
 * Holds one material line of a project: position key, article number, optional quantity and unit.
 */
namespace Alvedor.Api.Service.Dto.MyTga
{
    public class DtoProjektMaterial
    {
        public string PosKey { get; set; }

        public string ArtNr { get; set; }

        public decimal? Menge { get; set; }

        public string Einheit { get; set; }
    }
}
