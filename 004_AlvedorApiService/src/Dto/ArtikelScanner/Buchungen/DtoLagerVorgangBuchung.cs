namespace Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

/// <summary>Buchung von Lagerartikeln aus einem Lager auf einen Vorgang. Die Guid kennzeichnet das Scangerät des Tages.</summary>
public class DtoLagerVorgangBuchung
{
    public Guid Guid { get; set; }

    public int LagerId { get; set; }

    /// <summary>
    /// The Vorgang that the quantities taken from LagerId are booked onto.
    /// </summary>
    public string VorgangNr { get; set; }

    public IEnumerable<DtoLagerbuchung> Lagerbuchungen { get; set; } = [];
}
