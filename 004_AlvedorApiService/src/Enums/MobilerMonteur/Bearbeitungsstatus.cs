/*
 * Processing progress, from Offen at 0 through InBearbeitung to Abgeschlossen at 2.
 */
namespace Alvedor.Api.Service.Enums.MobilerMonteur
{
    public enum Bearbeitungsstatus
    {
        Offen,
        InBearbeitung,
        Abgeschlossen,
    }
}
