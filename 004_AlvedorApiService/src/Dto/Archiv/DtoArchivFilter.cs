/*
 * Archive filter settings, whose sort order defaults to AnlagezeitpunkDesc.
 */
namespace Alvedor.Api.Service.Dto.Archiv;

public class DtoArchivFilter
{
    public ArchivSortierung ArchivSortierung { get; set; } = ArchivSortierung.AnlagezeitpunkDesc;
}
