namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only record with an int key, two nullable string fields and two nullable short codes.
/// </summary>
public class GumvGeraeteBlock
{
    public int Id { get; set; }
    public string? Geraetenummer { get; set; }
    public string? GeraetenummerHauptgeraet { get; set; }
    public short? Art { get; set; }
    public short? Type { get; set; }
}
