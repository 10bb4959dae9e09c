/*
 * Column container for Montageauftrag: Art is fixed to Montageauftrag and Definitions starts as an
 * empty list of matching column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerMontageauftrag 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerMontageauftrag() 
            : base(ErgebnisArt.Montageauftrag, new List<DtoColumnDefinitionMontageauftragBase>())
        {

        }
    }
}
