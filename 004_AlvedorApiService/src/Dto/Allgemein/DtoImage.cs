namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Ein Bild oder eine Datei als Stream mit ihrem Content-Type.
/// </summary>
public class DtoImage
{
    /// <summary>
    /// A MemoryStream is read from its current Position. After writing to it, reset Position to 0
    /// before reading.
    /// </summary>
    public MemoryStream Bild { get; set; }

    public string ContentType { get; set; }

    /// <summary>Ersatzbild, weil das eigentliche Bild fehlt.</summary>
    public bool BrokenDummyImage { get; set; }
}
