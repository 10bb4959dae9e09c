/*
 * Base for a list column bound to an entity type and a target DTO type: assigning Entity reads
 * AlvedorFormatTypeAttribute from the TTarget property of that name and copies its format and
 * entity type, while subclasses supply the AutoMapper mapping and the query ordering.
 */
using AutoMapper;
using Alvedor.Api.Service.Enums;
using System.Linq;
using System.Reflection;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Extensions;


namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{
    #region Vorgangsanzeige - Columns
    public abstract class DtoColumDefinitionBase<TEntity, TTarget> : DtoColumBase
    {

        private string _entity;

        /// <summary>
        /// OBS: expected to be used with camelCase,
        /// but defined as PascalCase to get access from attributes of the dest type 
        /// </summary>
        public string Entity
        {
            get => _entity.ToCamelCase();
            set
            {
                _entity = value;
                // The lookup uses the name exactly as passed; with no such property or no
                // attribute on it, Format and EntityType both end up null.
                var attrib = typeof(TTarget).GetProperty(value)?.GetCustomAttribute(typeof(AlvedorFormatTypeAttribute), true);
                var alvedorFormatType = attrib as AlvedorFormatTypeAttribute;
                Format = alvedorFormatType?.FormatValue;
                EntityType = alvedorFormatType?.EntityType;
            }
        }

        public abstract void Map(IMappingExpression<TEntity, TTarget> mappingExpression);

        public abstract IQueryable<TEntity> AddSorting(IQueryable<TEntity> query, SortierungArt sortierungArt);
    }
    #endregion
}
