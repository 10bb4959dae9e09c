/*
 * Two project sort keys without a direction, with implicit values 0 and 1.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public enum ProjektSortierung
    {
        Beginn,
        ProjNr
    }
}
