/*
 * Int codes 0 to 3; a default value is BnApp.
 */
namespace Alvedor.Api.Model.Values.Push;

public enum AppClientId
{
    BnApp = 0,
    MobilerMonteur = 1,
    BnAppV2 = 2,
    // Namen der Aufrufer (004/006)
    KandA = 3,
}
