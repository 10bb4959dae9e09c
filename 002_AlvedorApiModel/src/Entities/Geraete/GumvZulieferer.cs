namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only record with an int key, a nullable Geraetenummer and seven more nullable strings,
/// including three untyped Info fields; it has no logic.
/// </summary>
public class GumvZulieferer
{
    public int Id { get; set; }
    public string? Geraetenummer { get; set; }
    public string? Lieferant { get; set; }
    public string? Einkaufskonditionen { get; set; }
    public string? Rahmenvertragsdaten { get; set; }
    public string? Ansprechpartner { get; set; }
    public string? Info1 { get; set; }
    public string? Info2 { get; set; }
    public string? Info3 { get; set; }

}
