/*
 * Column container for Bestellung: Art is fixed to Bestellung and Definitions starts as an empty
 * list of order column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerBestellung 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerBestellung() 
            : base(ErgebnisArt.Bestellung, new List<DtoColumnDefinitionBestellungBase>())
        {

        }
    }
}
