/*
 * A device group tied to an installation and optionally to a level.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoGeraetGruppe
    {
        public int Id { get; set; }

        public int? EbeneId { get; set; }

        public string AnlagenNummer { get; set; }

        public string Bezeichnung { get; set; }
    }
}
