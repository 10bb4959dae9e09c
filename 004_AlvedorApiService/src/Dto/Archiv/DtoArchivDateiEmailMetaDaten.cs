namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Kopfdaten und Text einer archivierten E-Mail (.msg oder .eml).
/// </summary>
public class DtoArchivDateiEmailMetaDaten
{
    public string An { get; set; }

    public string Von { get; set; }

    public string Betreff { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// Nullable, because a mail may carry no send date.
    /// </summary>
    public DateTime? Versanddatum { get; set; }
}
