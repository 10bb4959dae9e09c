namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Mandant (Firma aus LogFirmen).
/// </summary>
public class DtoMandant
{
    /// <summary>
    /// Id is the numeric key. Kuerzel is a short code and Bezeichnung the name.
    /// </summary>
    public int Id { get; set; }

    public string Kuerzel { get; set; }

    public string Bezeichnung { get; set; }
}
