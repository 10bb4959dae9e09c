/*
 * Deserializes a position whose concrete type is chosen by its Positionsart property. The whole
 * JSON object is loaded, the discriminator is read and parsed into the enum, and the object is
 * converted into the matching DTO subclass. Because CanWrite is false, Newtonsoft does not route
 * writing through this converter.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Alvedor.Api.Service.Serialization
{
    internal class DtoMobilerMonteurPositionJsonConverter : JsonConverter<DtoMobilerMonteurPositionBase>
    {
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, DtoMobilerMonteurPositionBase? value, JsonSerializer serializer)
        {
            throw new AlvedorServerConfigurationException("Noch nicht implementiert.");
        }

        public override DtoMobilerMonteurPositionBase ReadJson(JsonReader reader, Type objectType, DtoMobilerMonteurPositionBase? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The object is buffered first so the discriminator can be read before the target type
            // is chosen. The property name lookup ignores case.
            var jsonItem = serializer.Deserialize<JObject>(reader);

            if(jsonItem is null || !jsonItem.TryGetValue("Positionsart", StringComparison.CurrentCultureIgnoreCase, out var positionsartJToken))
            {
                throw new AlvedorDataException("Position konnte nicht deserialisiert werden");
            }

            // The non-generic Enum.TryParse is case-sensitive and also accepts numeric text. For
            // example, "99" parses to an undefined value, misses every case and reaches the final
            // throw.
            if(!Enum.TryParse(typeof(Positionsart), positionsartJToken.ToString(), out var positionsart))
            {
                throw new AlvedorDataException("\"Positionsart\" konnte nicht bestimmt werden");
            }

            if(positionsart is Positionsart typedPositionsart)
            {
                switch(typedPositionsart)
                {
                    case Positionsart.Artikel:
                        // ToObject without a serializer argument uses a default serializer, not
                        // the one passed to ReadJson.
                        return jsonItem.ToObject<DtoMobilerMonteurPosition>()!;
                    case Positionsart.Titel:
                        return jsonItem.ToObject<DtoMobilerMonteurTitel>()!;
                    case Positionsart.Textposition:
                        return jsonItem.ToObject<DtoMobilerMonteurTextposition>()!;
                    case Positionsart.Zuschlag:
                        return jsonItem.ToObject<DtoMobilerMonteurZuschlag>()!;
                }
            }

            // This line is reached by any parsed value that has no case in the switch.
            throw new AlvedorDataException("Die \"Positionsart\" ist unbekannt.");
        }
    }
}
