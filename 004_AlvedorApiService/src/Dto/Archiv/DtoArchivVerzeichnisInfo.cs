/*
 * Nodes link up by Parent id and down through Children, so one root can carry a whole subtree.
 */
namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Knoten des Archivverzeichnisbaums.
/// </summary>
public class DtoArchivVerzeichnisInfo
{
    public int Id { get; set; }

    public int? Parent { get; set; }

    public string Bezeichnung { get; set; }

    public List<DtoArchivVerzeichnisInfo> Children { get; set; }
}
