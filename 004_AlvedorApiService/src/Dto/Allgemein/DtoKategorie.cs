namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Kategorie (aus KategorienVerzeichnisStruktur).
/// </summary>
public class DtoKategorie
{
    /// <summary>
    /// KategorieKey identifies the category. KategorieBez is display text only.
    /// </summary>
    public string KategorieKey { get; set; }

    public string KategorieBez { get; set; }
}
