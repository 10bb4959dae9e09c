/*
 * Links a delivered quantity to an order line through BestellKey.
 */
namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoLieferPosition
{
    public string BestellKey { get; set; }
    public decimal? LieferMenge { get; set; }
}
