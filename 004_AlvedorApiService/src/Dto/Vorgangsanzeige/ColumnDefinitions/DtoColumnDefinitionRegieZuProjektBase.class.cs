/*
 * Column definitions mapping Regie entities to DtoRegieZuProjekt; the entity type is named fully
 * from global:: here.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Model.Entities.Regie;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public abstract class DtoColumnDefinitionRegieZuProjektBase
        : DtoColumDefinitionBase<global::Alvedor.Api.Model.Entities.Regie.Regie, DtoRegieZuProjekt>
    {
    }
}
