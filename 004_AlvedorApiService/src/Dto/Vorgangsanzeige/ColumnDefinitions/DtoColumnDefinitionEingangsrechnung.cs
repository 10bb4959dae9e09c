/*
 * Eingangsrechnung column definitions over RebEinRechnung and DtoEingangsrechnung: each holds a
 * source and a destination expression, Map feeds them to ForMember, and AddSorting orders by the
 * source expression. Unlike the other column kinds, the expressions here use init, so they can
 * only be given in an object initializer and stay fixed afterwards.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Service.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns
    public abstract class DtoColumnDefinitionEingangsrechnungBase :
        DtoColumDefinitionBase<RebEinRechnung, DtoEingangsrechnung>
    {

    }

    public class DtoColumnDefinitionEingangsrechnung<TDestination> :
        DtoColumnDefinitionEingangsrechnungBase
    {
        /// <summary>
        /// Private get with init: no code outside this class can read the expression or replace it
        /// after construction.
        /// </summary>
        public Expression<Func<RebEinRechnung, TDestination>> ValueExpression { private get; init; }
        public Expression<Func<DtoEingangsrechnung, TDestination>> DestinationExpression { private get; init; }
       
        public override void Map(IMappingExpression<RebEinRechnung, DtoEingangsrechnung> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<RebEinRechnung> AddSorting(IQueryable<RebEinRechnung> query, SortierungArt sortierungArt)
        {
            // Only Aufsteigend sorts ascending; the sort key is the source value, not the mapped
            // destination value.
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }

    /// <summary>
    /// Two type parameters so the source value type may differ from the destination member type.
    /// </summary>
    public class DtoColumnDefinitionEingangsrechnung<TValueDestination, TDestination> :
        DtoColumnDefinitionEingangsrechnungBase
    {
        public Expression<Func<RebEinRechnung, TValueDestination>> ValueExpression { private get; init; }
        public Expression<Func<DtoEingangsrechnung, TDestination>> DestinationExpression { private get; init; }
       
        public override void Map(IMappingExpression<RebEinRechnung, DtoEingangsrechnung> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<RebEinRechnung> AddSorting(IQueryable<RebEinRechnung> query, SortierungArt sortierungArt)
        {
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }       
    #endregion
}
