namespace Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

/// <summary>Inventur: gezählte Mengen von Lagerartikeln eines Lagers.</summary>
public class DtoInventurBuchung
{
    public Guid Guid { get; set; }

    public int LagerId { get; set; }

    /// <summary>
    /// Defaults to empty. Each entry is one counted quantity.
    /// </summary>
    public IEnumerable<DtoLagerbuchung> Lagerbuchungen { get; set; } = [];
}
