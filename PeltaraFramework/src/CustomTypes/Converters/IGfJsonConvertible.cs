#region Usings
using Newtonsoft.Json;

#endregion

namespace Peltara.Framework.CustomTypes.Converters
{
    /// <summary>
    /// Implemented by types that write and parse their own Json.
    /// </summary>
    public interface IGfJsonConvertible
    {
        /// <summary>
        /// Writes the Json of the instance to the given <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter"/> to write the Json to.</param>
        /// <param name="serializer">The parent <see cref="JsonSerializer" />.</param>
        void WriteJson(JsonWriter writer, JsonSerializer serializer);

        /// <summary>
        /// Parses the Json from the <paramref name="reader"/> to the instance.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader"/> that is reading the Json structure.</param>
        /// <param name="serializer">The Json serializer.</param>
        /// <returns>The reparsed object.</returns>
        object ParseJson(JsonReader reader, JsonSerializer serializer);
    }
}
