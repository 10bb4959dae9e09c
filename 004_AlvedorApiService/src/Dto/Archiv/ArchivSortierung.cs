/*
 * Archive sort keys, each field given descending and then ascending, so even values are descending
 * and odd ones ascending, e.g. BetreffAsc is 3.
 */
namespace Alvedor.Api.Service.Dto.Archiv
{
    public enum ArchivSortierung
    {
        AnlagezeitpunkDesc,
        AnlagezeitpunkAsc,
        BetreffDesc,
        BetreffAsc,
        DokumentenTypDesc,
        DokumentenTypAsc,
        HauptvorgangUndNrDesc,
        HauptvorgangUndNrAsc
    }
}
