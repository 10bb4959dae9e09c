/*
 * Contract for building AutoMapper configuration providers, either from a setup callback or for a
 * single source-to-destination map.
 */
using System;
using AutoMapper;

namespace Alvedor.Api.Service.AutoMapper.Contracts
{
    public interface IMapperConfigurationFactory
    {
        IConfigurationProvider Create(Action<IMapperConfigurationExpression> configure);

        IConfigurationProvider CreateMap<TSource, TDestination>();

    }
}
