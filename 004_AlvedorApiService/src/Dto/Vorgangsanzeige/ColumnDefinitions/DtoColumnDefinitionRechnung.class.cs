/*
 * Invoice column definitions in two shapes: one where the Rechnung value and the DtoRechnung
 * member share a type, and one where they differ. Each uses ValueExpression twice, once in Map to
 * fill the member through AutoMapper and once in AddSorting to order the entity query, so a column
 * always sorts by the value it displays.
 */
using AutoMapper;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public class DtoColumnDefinitionRechnung<TDestination> : DtoColumnDefinitionRechnungBase
    {
        /// <summary>
        /// Set both expressions, typically in an object initializer, before calling Map or
        /// AddSorting; the getters are private, so only this class reads them.
        /// </summary>
        public System.Linq.Expressions.Expression<System.Func<Model.Entities.Journal.Rechnung, TDestination>> ValueExpression { private get; set; }
        public System.Linq.Expressions.Expression<System.Func<DtoRechnung, TDestination>> DestinationExpression { private get; set; }

        public override void Map(IMappingExpression<Model.Entities.Journal.Rechnung, DtoRechnung> mappingExpression)
        {
            mappingExpression
                .ForMember(DestinationExpression, expression => { expression.MapFrom(ValueExpression); });
        }

        public override IQueryable<Model.Entities.Journal.Rechnung> AddSorting(IQueryable<Model.Entities.Journal.Rechnung> query, Enums.SortierungArt sortierungArt)
        {
            switch (sortierungArt)
            {
                case Enums.SortierungArt.Auf:
                    // OrderBy receives the expression tree rather than a compiled delegate, so the
                    // query provider performs the sort.
                    return query.OrderBy(ValueExpression);
                case Enums.SortierungArt.Ab:
                default:
                    // Ab and any unknown value both sort descending.
                    return query.OrderByDescending(ValueExpression);
            }
        }
    }


    /// <summary>
    /// Here the source value type may differ from the member type and AutoMapper converts between
    /// them, for example a short source onto an int member.
    /// </summary>
    public class DtoColumnDefinitionRechnung<TValueDestination, TDestination> : DtoColumnDefinitionRechnungBase
    {
        public System.Linq.Expressions.Expression<System.Func<Model.Entities.Journal.Rechnung, TValueDestination>> ValueExpression { private get; set; }
        public System.Linq.Expressions.Expression<System.Func<DtoRechnung, TDestination>> DestinationExpression { private get; set; }

        public override void Map(IMappingExpression<Model.Entities.Journal.Rechnung, DtoRechnung> mappingExpression)
        {
            mappingExpression
                .ForMember(DestinationExpression, expression => { expression.MapFrom(ValueExpression); });
        }

        public override IQueryable<Model.Entities.Journal.Rechnung> AddSorting(IQueryable<Model.Entities.Journal.Rechnung> query, Enums.SortierungArt sortierungArt)
        {
            switch (sortierungArt)
            {
                case Enums.SortierungArt.Auf:
                    // Sorting keys on the unconverted source value, so the order follows
                    // TValueDestination, not TDestination.
                    return query.OrderBy(ValueExpression);
                case Enums.SortierungArt.Ab:
                default:
                    return query.OrderByDescending(ValueExpression);
            }
        }
    }
}
