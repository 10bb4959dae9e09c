/*
 * Montageauftrag column definitions map MontJourn entities to DtoMontageauftrag: a source
 * expression over MontJourn both fills the destination member through Map and acts as the sort key
 * in AddSorting, so what a column shows and how it sorts stay tied to one expression.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns

    public abstract class DtoColumnDefinitionMontageauftragBase : DtoColumDefinitionBase<MontJourn, DtoMontageauftrag>
    {

    }
    public class DtoColumnDefinitionMontageauftrag<TDestination> : DtoColumnDefinitionMontageauftragBase
    {
        /// <summary>
        /// Set when the column is built; read only by Map and AddSorting through the private
        /// getter.
        /// </summary>
        public Expression<Func<MontJourn, TDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoMontageauftrag, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<MontJourn, DtoMontageauftrag> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<MontJourn> AddSorting(IQueryable<MontJourn> query, SortierungArt sortierungArt)
        {
            // Aufsteigend selects OrderBy, every other value OrderByDescending; either call starts
            // a fresh primary ordering.
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }

    /// <summary>
    /// Variant for a source value whose type differs from the destination member; AutoMapper
    /// handles the conversion in Map.
    /// </summary>
    public class DtoColumnDefinitionMontageauftrag<TValueDestination, TDestination> : DtoColumnDefinitionMontageauftragBase
    {
        public Expression<Func<MontJourn, TValueDestination>> ValueExpression { private get; set; }
        public Expression<Func<DtoMontageauftrag, TDestination>> DestinationExpression { private get; set; }
       
        public override void Map(IMappingExpression<MontJourn, DtoMontageauftrag> mappingExpression)
        {
            mappingExpression.ForMember(DestinationExpression, expression => expression.MapFrom(ValueExpression));
        }

        public override IQueryable<MontJourn> AddSorting(IQueryable<MontJourn> query, SortierungArt sortierungArt)
        {
            return sortierungArt == SortierungArt.Aufsteigend
                ? query.OrderBy(ValueExpression)
                : query.OrderByDescending(ValueExpression);
        }
    }       
    #endregion
}
