/*
 * Describes one link, by key, between an optional parent id and an optional child id.
 */
namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoVerknuepfung
    {
        public string VerknuepfungsKey { get; set; }

        public int? ParentId { get; set; }

        public int? ChildId { get; set; }
    }
}
