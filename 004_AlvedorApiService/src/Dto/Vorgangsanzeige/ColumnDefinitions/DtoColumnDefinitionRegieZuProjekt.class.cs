/*
 * Column definitions for Regie entities listed under a project, in two shapes: equal source and
 * member types, or differing types that AutoMapper converts. Map wires ValueExpression into the
 * DtoRegieZuProjekt member chosen by DestinationExpression, and AddSorting orders the Regie query
 * by the same ValueExpression, keeping display and sort key in step.
 */
using AutoMapper;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    public class DtoColumnDefinitionRegieZuProjekt<TDestination> : DtoColumnDefinitionRegieZuProjektBase
    {
        /// <summary>
        /// Both expressions must be assigned before Map or AddSorting runs; their private getters
        /// keep reads inside the class.
        /// </summary>
        public System.Linq.Expressions.Expression<System.Func<Model.Entities.Regie.Regie, TDestination>> ValueExpression { private get; set; }
        public System.Linq.Expressions.Expression<System.Func<DtoRegieZuProjekt, TDestination>> DestinationExpression { private get; set; }

        public override void Map(IMappingExpression<Model.Entities.Regie.Regie, DtoRegieZuProjekt> mappingExpression)
        {
            mappingExpression
                .ForMember(DestinationExpression, expression => { expression.MapFrom(ValueExpression); });
        }

        public override IQueryable<Model.Entities.Regie.Regie> AddSorting(IQueryable<Model.Entities.Regie.Regie> query, Enums.SortierungArt sortierungArt)
        {
            switch (sortierungArt)
            {
                case Enums.SortierungArt.Auf:
                    // The expression tree goes to the query provider, so ordering happens in the
                    // query, not in memory.
                    return query.OrderBy(ValueExpression);
                case Enums.SortierungArt.Ab:
                default:
                    // Ab and any unrecognized value are sorted descending.
                    return query.OrderByDescending(ValueExpression);
            }
        }
    }


    /// <summary>
    /// The source value type may differ from the member type here, leaving conversion to AutoMapper
    /// during mapping.
    /// </summary>
    public class DtoColumnDefinitionRegieZuProjekt<TValueDestination, TDestination> : DtoColumnDefinitionRegieZuProjektBase
    {
        public System.Linq.Expressions.Expression<System.Func<Model.Entities.Regie.Regie, TValueDestination>> ValueExpression { private get; set; }
        public System.Linq.Expressions.Expression<System.Func<DtoRegieZuProjekt, TDestination>> DestinationExpression { private get; set; }

        public override void Map(IMappingExpression<Model.Entities.Regie.Regie, DtoRegieZuProjekt> mappingExpression)
        {
            mappingExpression
                .ForMember(DestinationExpression, expression => { expression.MapFrom(ValueExpression); });
        }

        public override IQueryable<Model.Entities.Regie.Regie> AddSorting(IQueryable<Model.Entities.Regie.Regie> query, Enums.SortierungArt sortierungArt)
        {
            switch (sortierungArt)
            {
                case Enums.SortierungArt.Auf:
                    // Ordering uses the raw source value of type TValueDestination, not the
                    // converted member value.
                    return query.OrderBy(ValueExpression);
                case Enums.SortierungArt.Ab:
                default:
                    return query.OrderByDescending(ValueExpression);
            }
        }
    }
}
