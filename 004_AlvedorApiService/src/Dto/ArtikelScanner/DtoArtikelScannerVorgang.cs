namespace Alvedor.Api.Service.Dto.ArtikelScanner;

/// <summary>Der Vorgang (Projekt, Regie- oder Wartungsauftrag), auf den Lagerartikel gebucht werden.</summary>
public class DtoArtikelScannerVorgang
{
    /// <summary>
    /// The number of the Vorgang that the Lagerartikel are booked onto.
    /// </summary>
    public string VorgangNr { get; set; }

    public string Betreff { get; set; }

    public string AdrNrGes { get; set; }
}
