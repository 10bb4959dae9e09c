/*
 * Column container for Nachtrag: Art is fixed to Nachtrag and Definitions starts as an empty list
 * of matching column definitions.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public class DtoColumnDefinitionsContainerNachtrag 
        : DtoColumnDefinitionsContainerBase
    {
        public DtoColumnDefinitionsContainerNachtrag() 
            : base(ErgebnisArt.Nachtrag, new List<DtoColumnDefinitionNachtragBase>())
        {

        }
    }
}
