/*
 * Same shape as WartSelektAnlage: a single Selekt string key.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartSelektVertrag
{
    public string Selekt { get; set; } = null!;

    public byte[]? UpsizeTs { get; set; }

    public WartSelektVertrag()
    {
    }

}
