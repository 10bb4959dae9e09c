namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only link record: a long key, a nullable int group id and a nullable string.
/// </summary>
public class MonteurGruppeGeraete
{
    public long Id { get; set; }
    public int? MonteurGruppeId { get; set; }
    public string? GeraetenummerGuMV { get; set; }
}
