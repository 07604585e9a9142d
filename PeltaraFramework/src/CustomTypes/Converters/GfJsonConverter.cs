using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Peltara.Framework.CustomTypes.Converters
{
    /// <summary>
    /// Class responsible for telling Json.NET how to serialize and deserialize various types to ensure
    /// correct behavior for all objects sent across the API
    /// </summary>
    /// <typeparam name="T">The type this instance converts</typeparam>
    public class GfJsonConverter<T> : JsonConverter where T : IGfJsonConvertible, new()
    {
        /// <summary>
        /// Converts a CLR object into Json (i.e. serialization)
        /// </summary>
        /// <param name="writer">Writer to generate the Json into</param>
        /// <param name="value">The object to serialize</param>
        /// <param name="serializer">The Json.NET serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A value that is not a T writes nothing at all. That can leave the JSON writer
            // without a value for the property.
            if(value is T)
            {
                ((T)value).WriteJson(writer, serializer);
            }
        }

        /// <summary>
        /// Converts from Json to a CLR object (i.e. deserialization)
        /// </summary>
        /// <param name="reader">Reader to extract Json values from</param>
        /// <param name="objectType">Unused</param>
        /// <param name="existingValue">Unused</param>
        /// <param name="serializer">The Json.NET serializer</param>
        /// <returns>The converted object</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null or an empty string both come back as null, which a non-nullable struct
            // target cannot hold. This is why the types are normally declared as Nullable
            // properties.
            if(reader.TokenType == JsonToken.Null)
                return null;

            if(reader.TokenType == JsonToken.String && string.IsNullOrEmpty(reader.Value.ToString()))
                return null;

            // A fresh default T is created only so the instance method can be called. The parsed
            // value is returned, and the new T is not changed.
            return new T().ParseJson(reader, serializer);
        }

        /// <summary>
        /// Whether or not this converter can handle the requested type
        /// </summary>
        /// <param name="objectType">The type to compare against</param>
        /// <returns>True if objectType has a handler defined in this converter, false otherwise</returns>
        public override bool CanConvert(Type objectType)
        {
            // The match is on the exact type only, so Nullable<T> and derived types are not
            // claimed through CanConvert.
            return objectType == typeof(T);
        }
    }
}
