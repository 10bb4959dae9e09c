/*
 * AutoMapper converter that unwraps a DtoValue to its Value, and returns the existing destination
 * when the source is null.
 */
using AutoMapper;
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Converter
{
    public class DtoValueTypeConverter<T> : ITypeConverter<DtoValue<T>, T>
    {
        public T Convert(DtoValue<T> source, T destination, ResolutionContext context)
        {
            if (source != null)
            {
                return source.Value;
            }

            return destination;
        }
    }
}
