/*
 * Column definitions for project views, mapping Position entities to DtoVorgangPositionProjekt.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Model.Entities.Projekt;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public abstract class DtoColumnDefinitionProjektBase
        : DtoColumDefinitionBase<Position, DtoVorgangPositionProjekt>
    {
    }
}
