/*
 * Column definitions for invoice views, mapping Rechnung entities to DtoRechnung.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Model.Entities.Journal;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public abstract class DtoColumnDefinitionRechnungBase
        : DtoColumDefinitionBase<Rechnung, DtoRechnung>
    {
    }
}
