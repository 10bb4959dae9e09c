/*
 * Creates AutoMapper configurations with a private-method filter, plus a shortcut for a single
 * type map.
 */
using Alvedor.Api.Service.AutoMapper.Contracts;
using AutoMapper;
using System;

namespace Alvedor.Api.Service.AutoMapper
{
    internal class MapperConfigurationFactory : IMapperConfigurationFactory
    {
        /// <summary>
        /// The method filter is set before the caller's callback runs, so the callback can still
        /// replace ShouldMapMethod.
        /// </summary>
        public IConfigurationProvider Create(Action<IMapperConfigurationExpression> configure)
        {
            // AutoMapper 9 scheitert ab .NET 8 an privaten Enumerable-Methoden: private Methoden nicht abbilden
            return new MapperConfiguration(expression => { expression.ShouldMapMethod = m => !m.IsPrivate; configure(expression); });
        }

        public IConfigurationProvider CreateMap<TSource, TDestination>()
        {
            // Goes through Create, so single maps get the same filter.
            return Create(expression => expression.CreateMap<TSource, TDestination>());
        }
    }
}
