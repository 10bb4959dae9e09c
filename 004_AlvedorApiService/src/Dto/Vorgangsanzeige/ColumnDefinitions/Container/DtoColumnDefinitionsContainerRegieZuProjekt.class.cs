/*
 * Column container for RegieZuProjekt: Art is fixed to RegieZuProjekt and Definitions starts as an
 * empty list of matching column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerRegieZuProjekt 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerRegieZuProjekt() 
            : base(ErgebnisArt.RegieZuProjekt, new List<DtoColumnDefinitionRegieZuProjektBase>())
        {

        }
    }
}
