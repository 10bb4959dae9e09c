/*
 * Angebot column definitions keep one source expression over Angebot and one destination
 * expression over DtoAngebot; Map turns them into a ForMember rule and AddSorting orders the query
 * by the same source expression, so a column shows and sorts by one value.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Service.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns

    public abstract class DtoColumnDefinitionAngebotBase : DtoColumDefinitionBase<Angebot, DtoAngebot>
    {

    }

    public class DtoColumnDefinitionAngebot<TDestination> : DtoColumnDefinitionAngebotBase
    {
        /// <summary>
        /// Only Map and AddSorting read these back, so both are assigned when the column is built.
        /// </summary>
        public Expression<Func<Angebot, TDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoAngebot, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<Angebot, DtoAngebot> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<Angebot> AddSorting(IQueryable<Angebot> query, SortierungArt sortierungArt)
        {
            // Any value other than Aufsteigend sorts descending; OrderBy starts a new primary
            // ordering rather than adding to an earlier one.
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }

    /// <summary>
    /// Variant whose source value type may differ from the destination member type, leaving the
    /// conversion to AutoMapper.
    /// </summary>
    public class DtoColumnDefinitionAngebot<TValueDestination, TDestination> : DtoColumnDefinitionAngebotBase
    {
        public Expression<Func<Angebot, TValueDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoAngebot, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<Angebot, DtoAngebot> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<Angebot> AddSorting(IQueryable<Angebot> query, SortierungArt sortierungArt)
        {
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }       
    #endregion
}
