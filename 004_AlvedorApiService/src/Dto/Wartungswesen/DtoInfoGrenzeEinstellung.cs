/*
 * Three int limits per InfoGrenzeTyp; nothing here checks that they ascend.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoInfoGrenzeEinstellung
    {
        public int GruenBis { get; set; }

        public int GelbBis { get; set; }

        public int RotAb { get; set; }

        public InfoGrenzeTyp Typ { get; set; }
    }
}
