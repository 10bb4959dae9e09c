/*
 * Describes a directory node that nests further nodes in Children and links to its parent through
 * the nullable ParentId.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Artikel;

public class DtoArtikelVerzeichnis
{
    public int Id { get; set; }
    public string Bezeichnung { get; set; }
    public int? ParentId { get; set; }
    public string KatalogBezug { get; set; }
    /// <summary>
    /// Both collections start as empty HashSets, so they enumerate as empty rather than null unless
    /// null is assigned.
    /// </summary>
    public IEnumerable<DtoArtikelVerzeichnisDetails> VerzeichnisDetails { get; set; } = new HashSet<DtoArtikelVerzeichnisDetails>(); 
    public IEnumerable<DtoArtikelVerzeichnis> Children { get; set; } = new HashSet<DtoArtikelVerzeichnis>();
}
