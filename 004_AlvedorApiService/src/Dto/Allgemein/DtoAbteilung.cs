namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Abteilung (aus ErlGrp).
/// </summary>
public class DtoAbteilung
{
    /// <summary>
    /// AbtNr is the department key. Bezeichnung is only its display text.
    /// </summary>
    public int AbtNr { get; set; }

    public string Bezeichnung { get; set; }
}
