/*
 * Maps the sentinel -1 to JSON null and back. The non-generic converter does this for int or long
 * values. The generic one does it for objects with an Id: on write, null or Id -1 becomes null,
 * and on read, null becomes a new instance whose Id is -1.
 */
using Alvedor.Api.Shared.Exceptions.Configuration;
using Newtonsoft.Json;
using System;

namespace Alvedor.Api.Service.Serialization
{
    internal class MinusOneToNullJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            // The value arrives boxed, so only an int or long equal to -1 matches. A short -1 is
            // written as -1.
            if(value is null || (value is long lo && lo == -1) || (value is int i && i == -1))
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(value);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if(reader.TokenType == JsonToken.Null)
            {
                // Converts to the underlying type, so an int? target receives -1 instead of null
                // and never ends up null from a JSON null.
                return Convert.ChangeType(-1, Nullable.GetUnderlyingType(objectType) ?? objectType);
            }
            return serializer.Deserialize(reader, objectType);
        }

        public override bool CanConvert(Type objectType)
        {
            throw new AlvedorServerConfigurationException("Noch nicht implementiert.");
        }
    }

    internal class MinusOneToNullJsonConverter<T> : JsonConverter<T> where T : class, IMinusOneToNull, new()
    {
        public override void WriteJson(JsonWriter writer, T? value, JsonSerializer serializer)
        {
            // Together with ReadJson this round-trips: JSON null is read as Id -1 and written back
            // as null.
            if(value is null || value.Id == -1)
            {
                writer.WriteNull();
                return;
            }
            serializer.Serialize(writer, value);
        }

        public override T ReadJson(JsonReader reader, Type objectType, T? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            T? result;

            if(reader.TokenType != JsonToken.Null)
            {
                result = serializer.Deserialize<T>(reader);
                // If deserialization yields null, an Id -1 instance is returned instead, so
                // ReadJson never returns null.
                if(result is null)
                {
                    var objectResult = new T();
                    objectResult.Id = -1;
                    return objectResult;
                }
            }
            else
            {
                result = new T();
                result.Id = -1;
            }

            return result;
        }
    }
}
