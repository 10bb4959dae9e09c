/*
 * Column container for Wartung: Art is fixed to Wartung and Definitions starts as an empty list of
 * maintenance column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerWartung 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerWartung() 
            : base(ErgebnisArt.Wartung, new List<DtoColumnDefinitionWartungBase>())
        {

        }
    }
}
