namespace Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

/// <summary>Eine gescannte Menge eines Lagerartikels.</summary>
public class DtoLagerbuchung
{
    public string LagerNr { get; set; }

    /// <summary>
    /// Decimal, so fractional amounts such as 2.5 can be booked.
    /// </summary>
    public decimal Menge { get; set; }
}
