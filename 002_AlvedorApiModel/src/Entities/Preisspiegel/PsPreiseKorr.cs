/*
 * A dated correction to a PsPreise entry, stored as a float amount with a byte kind and the user.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsPreiseKorr
{
    public string Id { get; set; }

    public float? Korrektur { get; set; }

    public byte? KorrArt { get; set; }

    public DateTime? Datum { get; set; }

    public string UserId { get; set; }

    public string PSPreiseId { get; set; }

    public PsPreise? Preis { get; set; }
}
