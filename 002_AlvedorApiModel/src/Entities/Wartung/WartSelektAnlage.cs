/*
 * Plain data holder for a single Selekt string key.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartSelektAnlage
{
    public string Selekt { get; set; } = null!;

    public byte[]? UpsizeTs { get; set; }

    public WartSelektAnlage()
    {
    }

}
