/*
 * Column container for Eingangsrechnung: Art is fixed to Eingangsrechnung and Definitions starts
 * as an empty list of matching column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerEingangsrechnung 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerEingangsrechnung() 
            : base(ErgebnisArt.Eingangsrechnung, new List<DtoColumnDefinitionEingangsrechnungBase>())
        {

        }
    }
}
