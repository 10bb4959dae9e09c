namespace Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

/// <summary>Umbuchung von Lagerartikeln von einem Lager in ein anderes.</summary>
public class DtoLagerLagerBuchung
{
    public Guid Guid { get; set; }

    public int QuellLagerId { get; set; }

    /// <summary>
    /// Quantities leave QuellLagerId and arrive in ZielLagerId.
    /// </summary>
    public int ZielLagerId { get; set; }

    public IEnumerable<DtoLagerbuchung> Lagerbuchungen { get; set; } = [];
}
