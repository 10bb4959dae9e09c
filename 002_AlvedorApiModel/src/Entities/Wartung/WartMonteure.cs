/*
 * Plain data holder pairing an int PersNr with an optional Qualifikation string.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartMonteure
{
    public int PersNr { get; set; }

    public string? Qualifikation { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public WartMonteure()
    {
    }

}
