/*
 * Names one employee qualification by id and optional IdVz. KategorieKuerzel is left out of
 * Newtonsoft JSON, so clients only see KategorieBezeichnung.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoPersonalQualifikation
    {
        public int Id { get; set; }

        public int? IdVz { get; set; }

        [JsonIgnore]
        public string KategorieKuerzel { get; set; }

        public string KategorieBezeichnung { get; set; }
    }
}
