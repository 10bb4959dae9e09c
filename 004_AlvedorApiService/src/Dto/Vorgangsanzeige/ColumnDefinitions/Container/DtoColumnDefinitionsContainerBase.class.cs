/*
 * Base for column containers: each subclass passes its result kind and a typed list, which
 * IEnumerable covariance lets the base hold as DtoColumBase items. Art has no setter and stays
 * fixed; Definitions can be replaced later.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container
{
    public abstract class DtoColumnDefinitionsContainerBase
    {
        protected DtoColumnDefinitionsContainerBase(ErgebnisArt art, IEnumerable<DtoColumBase> definitions)
        {
            Art = art;
            Definitions = definitions;
        }

        public ErgebnisArt Art { get; }

        public IEnumerable<DtoColumBase> Definitions { get; set; }
    }
}
