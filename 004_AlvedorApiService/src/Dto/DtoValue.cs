/*
 * Wraps a single value of type T; the non-generic DtoValue is the shorthand for a string value.
 */
namespace Alvedor.Api.Service.Dto
{
    public class DtoValue : DtoValue<string>
    {
    }

    public class DtoValue<T>
    {
        public DtoValue()
        {
        }

        public DtoValue(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
