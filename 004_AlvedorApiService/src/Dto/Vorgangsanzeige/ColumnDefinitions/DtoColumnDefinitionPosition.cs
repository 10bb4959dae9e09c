/*
 * Column definition base for position DTOs; the constraint limits TTarget to
 * DtoVorgangPositionBase and its subclasses.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns

    public abstract class DtoColumnDefinitionPositionBase<TEntity, TTarget> :
        DtoColumDefinitionBase<TEntity, TTarget>
        where TTarget : DtoVorgangPositionBase
    {

    }
    #endregion
}
