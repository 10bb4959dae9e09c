namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Grunddaten des Archivs für den Client: Ordner, Bezeichnungen der Benutzerfelder, Azure-Austausch und Auswahllisten.
/// </summary>
public class DtoArchivSetup
{
    /// <summary>
    /// Ordner and BenutzerfeldBezeichnungen start as null. Lookups starts as an empty object.
    /// </summary>
    public IDictionary<int, string> Ordner { get; set; }

    public IDictionary<int, string> BenutzerfeldBezeichnungen { get; set; }

    public Uri AzureConnectionUri { get; set; }

    public DtoArchivLookups Lookups { get; set; } = new();
}
