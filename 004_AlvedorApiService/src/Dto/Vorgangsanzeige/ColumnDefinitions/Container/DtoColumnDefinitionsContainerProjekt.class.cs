/*
 * Column container for Projekt: Art is fixed to Projekt and Definitions starts as an empty list of
 * project column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerProjekt 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerProjekt() 
            : base(ErgebnisArt.Projekt, new List<DtoColumnDefinitionProjektBase>())
        {

        }
    }
}
