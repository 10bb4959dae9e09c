/*
 * Column container for Regie: Art is fixed to Regie and Definitions starts as an empty list of
 * matching column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerRegie 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerRegie() 
            : base(ErgebnisArt.Regie, new List<DtoColumnDefinitionRegieBase>())
        {

        }
    }
}
