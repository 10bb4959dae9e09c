/*
 * Two sources for the commission address, with values 0 and 1.
 */
namespace Alvedor.Api.Service.Enums.LieferscheinApp;

public enum KommissionsadresseAus
{
    Kommissionsadresse,
    Lieferadresse
}
