namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Ergebnis einer erfolgreichen Anmeldung.
/// </summary>
public class DtoLoginInformation
{
    /// <summary>
    /// A successful login can still be unlicensed, so check this flag separately.
    /// </summary>
    public bool IsLicensed { get; set; }
}
