using Alvedor.Api.Service.AutoMapper.Contracts;
using AutoMapper;
using System;

namespace Alvedor.Api.Service.AutoMapper
{
    internal class MapperConfigurationFactory : IMapperConfigurationFactory
    {
        public IConfigurationProvider Create(Action<IMapperConfigurationExpression> configure)
        {
            return new MapperConfiguration(configure);
        }

        public IConfigurationProvider CreateMap<TSource, TDestination>()
        {
            return new MapperConfiguration(expression => expression.CreateMap<TSource, TDestination>());
        }
    }
}
