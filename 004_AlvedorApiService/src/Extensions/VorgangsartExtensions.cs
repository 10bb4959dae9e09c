/*
 * Maps a Vorgangsart to the integer TerminTyp code. The three order kinds map one to one,
 * NichtZugewiesen becomes NichtDefiniert, and every other value falls back to Sonstige.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Umrechnung der Vorgangsart eines Montageauftrags in den Termintyp (MontStrgTermine.TypId).
/// </summary>
internal static class VorgangsartExtensions
{
    public static int ToTypId(this Vorgangsart vorgangsart) => (int)(vorgangsart switch
    {
        Vorgangsart.Projekt => TerminTyp.Projekt,
        Vorgangsart.Regie => TerminTyp.Regie,
        Vorgangsart.Wartungsauftrag => TerminTyp.Wartung,
        Vorgangsart.NichtZugewiesen => TerminTyp.NichtDefiniert,
        _ => TerminTyp.Sonstige
    });
}
