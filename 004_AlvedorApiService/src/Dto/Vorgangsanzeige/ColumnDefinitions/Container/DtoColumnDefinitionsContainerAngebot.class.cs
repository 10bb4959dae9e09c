/*
 * Column container for Angebot: Art is fixed to Angebot and Definitions starts as an empty list of
 * offer column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerAngebot 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerAngebot() 
            : base(ErgebnisArt.Angebot, new List<DtoColumnDefinitionAngebotBase>())
        {

        }
    }
}
