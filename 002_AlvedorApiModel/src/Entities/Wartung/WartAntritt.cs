/*
 * Plain entity: a short Kennziffer, Beschreibung, optional Farbe and UpsizeTs bytes.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public class WartAntritt
{
    public short Kennziffer { get; set; }

    public string Beschreibung { get; set; }

    public int? Farbe { get; set; }

    public byte[] UpsizeTs { get; set; }
}
