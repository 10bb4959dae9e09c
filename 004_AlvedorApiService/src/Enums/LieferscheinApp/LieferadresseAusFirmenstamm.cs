/*
 * Nie, Immer or NichtWennUeberVorgangVorhanden, valued 0 to 2, so Nie is the default.
 */
namespace Alvedor.Api.Service.Enums.LieferscheinApp
{
    public enum LieferadresseAusFirmenstamm
    {
        Nie,
        Immer,
        NichtWennUeberVorgangVorhanden
    }
}
