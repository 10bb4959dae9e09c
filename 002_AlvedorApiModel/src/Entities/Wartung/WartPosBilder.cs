/*
 * Plain data holder storing one PosBild byte array per PosKey with an optional ProjNr; the byte
 * arrays may be null.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartPosBilder
{
    /// <summary>
    /// Key aus wartauftragpos
    /// </summary>
    public string PosKey { get; set; } = null!;

    public string? ProjNr { get; set; }

    public byte[]? PosBild { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public WartPosBilder()
    {
    }

}
