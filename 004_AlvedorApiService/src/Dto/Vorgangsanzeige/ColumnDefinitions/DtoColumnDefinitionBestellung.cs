/*
 * Bestellung column definitions pair a source expression over Bestellung with a destination member
 * on DtoBestellung; Map registers the member mapping from that source, and AddSorting orders the
 * query by the very same source expression, keeping displayed and sorted values in step.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Service.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns

    public abstract class DtoColumnDefinitionBestellungBase : DtoColumDefinitionBase<Bestellung, DtoBestellung>
    {

    }
    public class DtoColumnDefinitionBestellung<TDestination> : DtoColumnDefinitionBestellungBase
    {
        /// <summary>
        /// Write-only from outside: callers set both expressions when building the column, and only
        /// Map and AddSorting read them back.
        /// </summary>
        public Expression<Func<Bestellung, TDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoBestellung, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<Bestellung, DtoBestellung> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<Bestellung> AddSorting(IQueryable<Bestellung> query, SortierungArt sortierungArt)
        {
            // Aufsteigend gives ascending order; every other SortierungArt value gives descending.
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }

    /// <summary>
    /// Same as above, but the source type may differ from the destination member type; AutoMapper
    /// converts between them.
    /// </summary>
    public class DtoColumnDefinitionBestellung<TValueDestination, TDestination> : DtoColumnDefinitionBestellungBase
    {
        public Expression<Func<Bestellung, TValueDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoBestellung, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<Bestellung, DtoBestellung> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<Bestellung> AddSorting(IQueryable<Bestellung> query, SortierungArt sortierungArt)
        {
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }       
    #endregion
}
