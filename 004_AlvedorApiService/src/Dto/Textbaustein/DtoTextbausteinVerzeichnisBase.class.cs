/*
 * Folder fields shared by tree nodes: id, own category key, full category key, label and owner
 * user id.
 */
namespace Alvedor.Api.Service.Dto.Textbaustein
{
    public class DtoTextbausteinVerzeichnisBase
    {
        public int Id { get; set; }
        public string KategorieKey { get; set; }
        public string KategorieKeyGesamt { get; set; }
        public string KategorieBezeichnung { get; set; }
        public string BenutzerId { get; set; }
    }
}
