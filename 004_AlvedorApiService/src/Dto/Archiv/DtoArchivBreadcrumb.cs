/*
 * Breadcrumb entry in the archive, holding an id and a display name.
 */
namespace Alvedor.Api.Service.Dto.Archiv;

public class DtoArchivBreadcrumb
{
    public int Id { get; set; }

    public string Bezeichnung { get; set; }
}
