/*
 * Column container for Rechnung: Art is fixed to Rechnung and Definitions starts as an empty list
 * of invoice column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerRechnung 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerRechnung() 
            : base(ErgebnisArt.Rechnung, new List<DtoColumnDefinitionRechnungBase>())
        {

        }
    }
}
