/*
 * Generic column definition for position views: one expression pair both maps an entity value onto
 * a DTO member through AutoMapper and sorts the entity query by that same value, so shown column
 * and sort key cannot drift apart.
 */
using AutoMapper;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public class DtoColumnDefinitionPosition<TEntity, TTarget, TDestination>
        : DtoColumnDefinitionPositionBase<TEntity, TTarget> where TTarget : DtoVorgangPositionBase
    {
        /// <summary>
        /// Both expressions are readable only inside this class and must be set before Map or
        /// AddSorting; a null ValueExpression makes OrderBy throw.
        /// </summary>
        public System.Linq.Expressions.Expression<System.Func<TEntity, TDestination>> ValueExpression { private get; set; }
        public System.Linq.Expressions.Expression<System.Func<TTarget, TDestination>> DestinationExpression { private get; set; }

        public override void Map(IMappingExpression<TEntity, TTarget> mappingExpression)
        {
            mappingExpression
                .ForMember(DestinationExpression, expression => { expression.MapFrom(ValueExpression); });
        }

        public override IQueryable<TEntity> AddSorting(IQueryable<TEntity> query, Enums.SortierungArt sortierungArt)
        {
            switch (sortierungArt)
            {
                case Enums.SortierungArt.Auf:
                    return query.OrderBy(ValueExpression);
                case Enums.SortierungArt.Ab:
                // Ab and any other value fall through to descending order.
                default:
                    return query.OrderByDescending(ValueExpression);
            }
        }
    }
}
