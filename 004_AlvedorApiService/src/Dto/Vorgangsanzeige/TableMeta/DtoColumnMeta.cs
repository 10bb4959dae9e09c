/*
 * Stores one column's id and its display order within a table.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;

public class DtoColumnMeta
{
    public int ColumnId { get; set; }
    public int Order { get; set; }
}
