/*
 * Shares its name with the VorgangsArt enums in MobilerMonteur and Nummernkreis, and only the
 * namespaces keep them apart.
 */
namespace Alvedor.Api.Service.Enums.LieferscheinApp
{
    public enum VorgangsArt
    {
        Regie,
        Projekt,
        Wartungsauftrag,
    }
}
