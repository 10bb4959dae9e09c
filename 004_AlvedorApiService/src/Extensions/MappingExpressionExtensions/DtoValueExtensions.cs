/*
 * Registers an AutoMapper map from DtoValue<T> to plain T, handled by DtoValueTypeConverter<T>.
 */
using AutoMapper;
using Alvedor.Api.Service.Converter;
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    static class DtoValueExtensions
    {
        public static void CreateValueMap<T>(this IMapperConfigurationExpression cfg) 
        {
            // ConvertUsing skips member mapping, so the converter alone produces each T.
            cfg.CreateMap<DtoValue<T>, T>().ConvertUsing<DtoValueTypeConverter<T>>();
            
        }
    }
}
