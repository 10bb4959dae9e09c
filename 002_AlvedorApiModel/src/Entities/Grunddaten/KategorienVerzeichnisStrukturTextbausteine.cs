/*
 * Models a self-referencing category tree for Textbausteine. Parent and ParentId point up,
 * Children points down, and each node lists the Textbausteine it holds.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class KategorienVerzeichnisStrukturTextbausteine
{
    public KategorienVerzeichnisStrukturTextbausteine()
    {
        Textbausteine = new HashSet<Textbausteine>();
    }

    public int IdVz { get; set; }
    public int? ParentId { get; set; }
    public string KategorieKey { get; set; } = null!;
    public string? KategorieKeyGes { get; set; }
    public string KategorieBez { get; set; } = null!;
    public byte[]? Picture { get; set; }
    public string? BenutzerId { get; set; }
    /// <summary>
    /// Both collections start as empty HashSets, this one inline and Textbausteine in the
    /// constructor, so a new node accepts entries without a null check.
    /// </summary>
    public ICollection<KategorienVerzeichnisStrukturTextbausteine> Children { get; set; } = new HashSet<KategorienVerzeichnisStrukturTextbausteine>();
    public ICollection<Textbausteine> Textbausteine { get; set; }
    public KategorienVerzeichnisStrukturTextbausteine? Parent { get; set; }
}
