/*
 * ZugewiesenAndFavorit is its own member with value 2, not a flag combination, since 0 | 1 would
 * give 1.
 */
namespace Alvedor.Api.Service.Enums.Vorgangssuche
{
    public enum TransferReason
    {
        Zugewiesen,
        Favorit,
        ZugewiesenAndFavorit
    }
}
