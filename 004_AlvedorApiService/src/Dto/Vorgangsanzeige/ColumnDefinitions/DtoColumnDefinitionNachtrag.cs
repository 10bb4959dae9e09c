/*
 * Nachtrag column definition over ProjektNachtrag and DtoNachtrag; only the single-type form
 * exists here, so source value and destination member must share TDestination.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns

    /// <summary>
    /// Fixes the entity and DTO pair for every Nachtrag column.
    /// </summary>
    public abstract class DtoColumnDefinitionNachtragBase :
        DtoColumDefinitionBase<ProjektNachtrag, DtoNachtrag>
    {

    }

    public class DtoColumnDefinitionNachtrag<TDestination> :
        DtoColumnDefinitionNachtragBase
    {
        /// <summary>
        /// Map and AddSorting both read these; the same source expression supplies the mapped value
        /// and the sort key.
        /// </summary>
        public Expression<Func<ProjektNachtrag, TDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoNachtrag, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<ProjektNachtrag, DtoNachtrag> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<ProjektNachtrag> AddSorting(IQueryable<ProjektNachtrag> query, SortierungArt sortierungArt)
        {
            // Descending for any value other than Aufsteigend.
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }       
    #endregion
}
