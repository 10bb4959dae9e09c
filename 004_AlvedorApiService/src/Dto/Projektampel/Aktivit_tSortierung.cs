/*
 * Activity sort keys, where only the id key has descending and ascending variants.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public enum AktivitaetSortierung
    {
        AktivitaetenIdDesc,
        AktivitaetenIdAsc,
        BezugsDatum,
        Eigentuemer
    }
}
