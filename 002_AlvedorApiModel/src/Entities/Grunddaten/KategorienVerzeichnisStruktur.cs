/*
 * Describes one node of a category tree, linked upward by ParentId, and lists the Projekt,
 * RegieBase and WartAuftraege records filed under it.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;

namespace Alvedor.Api.Model.Entities.Grunddaten;

public partial class KategorienVerzeichnisStruktur
{
    public int IdVz { get; set; }
    public int? ParentId { get; set; }
    public string KategorieKey { get; set; } = null!;
    public string? KategorieKeyGes { get; set; }
    public string KategorieBez { get; set; } = null!;
    public byte[]? Picture { get; set; }
    public bool? Qualifikation { get; set; }
    public int? Hintergrundfarbe { get; set; }

    /// <summary>
    /// Written as Projekt.Projekt because the bare name Projekt resolves to the sibling namespace.
    /// These collections get no initializer here.
    /// </summary>
    public ICollection<Projekt.Projekt> ProjektKategorien { get; set; }
    public ICollection<RegieBase> RegieKategorien { get; set; }
    public ICollection<WartAuftraege> WartAuftragKategorien { get; set; }
}
