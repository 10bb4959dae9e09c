/*
 * Lists the per-column meta data, id and order, for one table.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;

public class DtoTableMeta
{
    public IEnumerable<DtoColumnMeta> Columns { get; set; }
}
