/*
 * Wraps a DateTimeOffset so that XML and JSON carry it in round-trip ("o") format, with implicit
 * conversions to and from DateTimeOffset and to DateTime. Both the DateTime constructor and
 * ReadXml collapse values at or before the third day of year 1 to DateTimeOffset.MinValue.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Peltara.Framework.CustomTypes.Converters;
using Newtonsoft.Json;

namespace Peltara.Framework.CustomTypes
{
	[XmlSchemaProvider("MySchema")]
	[JsonConverter(typeof(GfJsonConverter<GfDateTimeOffset>))]
	public struct GfDateTimeOffset : IXmlSerializable, IGfJsonConvertible
	{
		/// <summary>
		/// The third day of year 1; any value at or before it is treated as the minimum.
		/// </summary>
		private static readonly DateTime MinValue = new DateTime(1, 1, 3);

		public GfDateTimeOffset(DateTime dateTime) : this()
		{
			// Converting a DateTime to DateTimeOffset applies an offset for Local or Unspecified
			// kinds, and near year 1 that can fall outside the range DateTimeOffset can hold; the
			// clamp skips that conversion for such values.
			DateTimeOffset = dateTime <= MinValue ? DateTimeOffset.MinValue : dateTime;
		}

		public GfDateTimeOffset(DateTimeOffset dateTimeOffset) : this()
		{
			DateTimeOffset = dateTimeOffset;
		}

		public static GfDateTimeOffset Now => new GfDateTimeOffset(DateTimeOffset.Now);

		public DateTimeOffset DateTimeOffset { get; private set; }

		public DateTime DateTime => DateTimeOffset.DateTime;

		public DateTime LocalDateTime => DateTimeOffset.LocalDateTime;

		public DateTime UtcDateTime => DateTimeOffset.UtcDateTime;

		public static implicit operator GfDateTimeOffset(DateTimeOffset dateTime)
		{
			return new GfDateTimeOffset(dateTime);
		}

		public static implicit operator DateTimeOffset(GfDateTimeOffset dt)
		{
			return dt.DateTimeOffset;
		}

		/// <summary>
		/// Returns the clock time without its offset, so the offset is lost.
		/// </summary>
		public static implicit operator DateTime(GfDateTimeOffset dt)
		{
			return dt.DateTime;
		}

		public static explicit operator string(GfDateTimeOffset dt)
		{
			return dt.DateTimeOffset.ToString("o");
		}

		/// <summary>
		/// Points to the built-in xs:dateTime type, so no schema is added to the set.
		/// </summary>
		public static XmlQualifiedName MySchema(XmlSchemaSet xs)
		{
			return new XmlQualifiedName("dateTime", "http://www.w3.org/2001/XMLSchema");
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			string xml = reader.ReadElementContentAsString();
			// Both parses use the current culture, and the clamp check runs before
			// DateTimeOffset.Parse is reached.
			DateTimeOffset = DateTime.Parse(xml) <= MinValue ? DateTimeOffset.MinValue : DateTimeOffset.Parse(xml);
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteValue(DateTimeOffset.ToString("o"));
		}

		public override string ToString()
		{
			return DateTimeOffset.ToString("o");
		}

		public string ToString(string format)
		{
			return DateTimeOffset.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DateTimeOffset.ToString(format, provider);
		}

		public string ToString(IFormatProvider provider)
		{
			return DateTimeOffset.ToString(provider);
		}
		#region JSON
		void IGfJsonConvertible.WriteJson(JsonWriter writer, JsonSerializer serializer)
		{
			writer.WriteValue(DateTimeOffset);
		}

		/// <summary>
		/// Takes whatever the JSON reader produced: a DateTimeOffset, a DateTime (through the
		/// clamping constructor), or any other value through its ToString text.
		/// </summary>
		object IGfJsonConvertible.ParseJson(JsonReader reader, JsonSerializer serializer) =>
			reader.Value is DateTimeOffset
				? new GfDateTimeOffset((DateTimeOffset)reader.Value)
				: reader.Value is DateTime
					? new GfDateTimeOffset((DateTime)reader.Value)
					: new GfDateTimeOffset(DateTimeOffset.Parse(reader.Value.ToString()));
		#endregion
	}
}
