/*
 * Derives the BestellArt for an order booked onto a delivery-note procedure; three Vorgangsart
 * values map to their namesakes, and any other value yields Sonstiges instead of throwing.
 */
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Enums.LieferscheinApp;

namespace Alvedor.Api.Service.Extensions;

internal static class LieferscheinVorgangExtensions
{
    /// <summary>Die Bestellart einer Bestellung auf den Vorgang (Projekt, Regie- oder Wartungsauftrag).</summary>
    public static BestellArt GetBestellArt(this DtoVorgang vorgang) => vorgang.Vorgangsart switch
    {
        VorgangsArt.Projekt => BestellArt.Projekt,
        VorgangsArt.Regie => BestellArt.Regie,
        VorgangsArt.Wartungsauftrag => BestellArt.Wartungsauftrag,
        _ => BestellArt.Sonstiges
    };
}
