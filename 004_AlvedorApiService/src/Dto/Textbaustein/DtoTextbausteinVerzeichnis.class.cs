/*
 * Snippet folder tree node; Children recurses and starts as an empty set, not null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Textbaustein
{
    public class DtoTextbausteinVerzeichnis
        : DtoTextbausteinVerzeichnisBase
    {
        public IEnumerable<DtoTextbausteinVerzeichnis> Children { get; set; } = new HashSet<DtoTextbausteinVerzeichnis>();

    }
}
