/*
 * A date-time value marked either as UTC or as a player's local wall-clock time, held as an
 * Unspecified DateTime plus a Kind. Constructors check each component. Parse, ReadXml and the JSON
 * hook go through ParseInternal and its regex, while ToString, WriteXml and WriteJson emit
 * ISO-like text with a trailing Z only for Utc. Arithmetic rebuilds a DateTime through ToDateTime
 * and wraps the result back, and moving between the two kinds needs a TimeZoneInfo. Comparing
 * values of different kinds reports Ambiguous when they are within 14 hours of each other.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Peltara.Framework.CustomTypes.Converters;
using Newtonsoft.Json;

namespace Peltara.Framework.CustomTypes
{
	[XmlSchemaProvider("MySchema")]
	[JsonConverter(typeof(GfJsonConverter<GfDateTime>))]
	[TypeConverter(typeof(GfDateTimeConverter))]
	public struct GfDateTime : IXmlSerializable, IConvertible, IGfJsonConvertible
	{
		/// <summary>
		/// Every assignment uses DateTimeKind.Unspecified, so the meaning of the value lives in
		/// Kind and never in this field.
		/// </summary>
		private DateTime backing;

		public GfDateTime(GfSimpleDate date, GfSimpleTime time, GfDateTimeKind kind)
			: this(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, 0, kind)
		{
		}

		public GfDateTime(int year, int month, int day, int hour, int minute, int second, GfDateTimeKind kind)
			: this(year, month, day, hour, minute, second, 0, kind)
		{
		}

		/// <summary>
		/// Each component is checked before backing is built, so the exception names the bad
		/// argument and its bound; the day bound comes from DateTime.DaysInMonth, e.g. month 2 of a
		/// non-leap year allows 1 to 28.
		/// </summary>
		public GfDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, GfDateTimeKind kind)
			: this()
		{
			if (year < 1)
				throw new ArgumentOutOfRangeException(nameof(year), year, "Value must be 1 or higher");

			if (month < 1 || month > 12)
				throw new ArgumentOutOfRangeException(nameof(month), month, "Value must be between 1 and 12");

			if (day < 1 || day > DateTime.DaysInMonth(year, month))
				throw new ArgumentOutOfRangeException(nameof(day), day, "Value must be between 1 and " +
																		DateTime.DaysInMonth(year, month));

			if (hour < 0 || hour > 23)
				throw new ArgumentOutOfRangeException(nameof(hour), hour, "Value must be between 0 and 23");

			if (minute < 0 || minute > 59)
				throw new ArgumentOutOfRangeException(nameof(minute), minute, "Value must be between 0 and 59");

			if (second < 0 || second > 59)
				throw new ArgumentOutOfRangeException(nameof(second), second, "Value must be between 0 and 59");

			if (millisecond < 0 || millisecond > 999)
				throw new ArgumentOutOfRangeException(nameof(millisecond), millisecond, "Value must be between 0 and 999");

			backing = new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Unspecified);
			Kind = kind;
		}

		/// <summary>
		/// The chained constructor copies and validates the components first, so the Kind checks
		/// below run only once the value has been built.
		/// </summary>
		public GfDateTime(DateTime v, GfDateTimeKind kind)
			: this(v.Year, v.Month, v.Day, v.Hour, v.Minute, v.Second, v.Millisecond, kind)
		{
			if (v.Kind == DateTimeKind.Local)
				throw new ArgumentException("DateTimeKind.Local not supported!");
			if (v.Kind == DateTimeKind.Utc && kind == GfDateTimeKind.LocalPlayerTime)
				throw new ArgumentException("DateTimeKind.Utc does not match GfDateTimeKind.LocalPlayerTime!");
			if (v.Kind == DateTimeKind.Local && kind == GfDateTimeKind.Utc)
				throw new ArgumentException("DateTimeKind.Local does not match GfDateTimeKind.Utc!");
		}

		/// <summary>
		/// Unspecified input becomes LocalPlayerTime and Utc input becomes Utc; the Add methods and
		/// JSON parsing rely on this mapping.
		/// </summary>
		internal GfDateTime(DateTime v)
			: this(v.Year, v.Month, v.Day, v.Hour, v.Minute, v.Second, v.Millisecond,
				v.Kind == DateTimeKind.Unspecified ? GfDateTimeKind.LocalPlayerTime : GfDateTimeKind.Utc)
		{
			if (v.Kind == DateTimeKind.Local)
				throw new ArgumentException("DateTimeKind.Local not supported!");
		}

		/// <summary>
		/// default(GfDateTime): backing is DateTime's default value and Kind is the enum's zero
		/// value.
		/// </summary>
		public static GfDateTime MinValue => new GfDateTime();
		public static GfDateTime UtcNow
		{
			get
			{
				DateTime now = DateTime.UtcNow;
				// Milliseconds of the clock reading are kept.
				return new GfDateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond,
					GfDateTimeKind.Utc);
			}
		}

		public int Year => backing.Year;
		public int Month => backing.Month;
		public int Day => backing.Day;
		public int Hour => backing.Hour;
		public int Minute => backing.Minute;
		public int Second => backing.Second;
		public int MilliSecond => backing.Millisecond;
		public GfDateTimeKind Kind { get; private set; }

		/// <summary>
		/// Ignores the Kind property, just date part.
		/// </summary>
		public GfSimpleDate Date => new GfSimpleDate(Year, Month, Day);

		/// <summary>
		/// Compares the components down to seconds plus Kind, without milliseconds, so 10:00:00.100
		/// and 10:00:00.900 of the same kind are equal, while the same wall time with different
		/// kinds is not.
		/// </summary>
		public static bool operator ==(GfDateTime d1, GfDateTime d2)
		{
			return d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day && d1.Hour == d2.Hour &&
					d1.Minute == d2.Minute && d1.Second == d2.Second && d1.Kind == d2.Kind;
		}

		public static bool operator !=(GfDateTime d1, GfDateTime d2)
		{
			return d1.Year != d2.Year || d1.Month != d2.Month || d1.Day != d2.Day || d1.Hour != d2.Hour ||
					d1.Minute != d2.Minute || d1.Second != d2.Second || d1.Kind != d2.Kind;
		}

		/// <summary>
		/// With the flag set, null, empty or blank text gives MinValue; otherwise the text must
		/// match s_Pattern, or ParseInternal throws ArgumentException.
		/// </summary>
		public static GfDateTime Parse(string value, bool treatNullOrWhistespaceAsMinValue = false)
		{
			if (treatNullOrWhistespaceAsMinValue && string.IsNullOrWhiteSpace(value))
				return MinValue;

			// ParseInternal sets the fields of the struct in place, so it runs on a local copy
			// that is then returned.
			var dt = new GfDateTime();
			dt.ParseInternal(value);
			return dt;
		}

		/// <summary>
		/// Call this method to get the data contract for this type.
		/// </summary>
		/// <param name="xs"></param>
		/// <returns></returns>
		public static XmlQualifiedName MySchema(XmlSchemaSet xs)
		{
			// XmlSchemaProvider calls this method by name. It adds a string simple type restricted
			// by the same pattern as s_Pattern (without anchors), and the returned qualified name
			// must match that type's name and target namespace.
			var sr = new StringReader(@"<?xml version=""1.0"" encoding=""utf-8""?>
<xs:schema targetNamespace=""http://tempuri.org/XMLSchema.xsd""
    elementFormDefault=""qualified""
    xmlns=""http://tempuri.org/XMLSchema.xsd""
    xmlns:mstns=""http://tempuri.org/XMLSchema.xsd""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
>
    <xs:simpleType name=""GfDateTime"">
        <xs:restriction base=""xs:string"">
            <xs:pattern value=""[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}\:[0-9]{2}\:[0-9]{2}(\.\d+)?Z?""/>
        </xs:restriction>
    </xs:simpleType>
</xs:schema>
");
			XmlSchema schema = XmlSchema.Read(sr, null);
			xs.XmlResolver = new XmlUrlResolver();
			xs.Add(schema);

			return new XmlQualifiedName("GfDateTime", "http://tempuri.org/XMLSchema.xsd");
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// The element text is parsed in place, which replaces both backing and Kind.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			string xml = reader.ReadElementContentAsString();
			ParseInternal(xml);
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteValue(ToString());
		}

		/// <summary>
		/// Values of the same kind compare exactly, milliseconds included through ToSqlValue.
		/// Across kinds the wall-clock readings are compared with no time zone applied: Utc 10:00
		/// against LocalPlayerTime 20:00 on the same day are 10 hours apart and give Ambiguous,
		/// while a 20-hour gap gives an ordered result.
		/// </summary>
		public ComparisonResult CompareTo(GfDateTime dt)
		{
			DateTime dtValue = ToSqlValue();
			DateTime otherDt = dt.ToSqlValue();

			if (Kind == dt.Kind)
			{
				if (dtValue == otherDt)
					return ComparisonResult.Equal;
				return dtValue < otherDt ? ComparisonResult.LessThan : ComparisonResult.GreaterThan;
			}

			if (Math.Abs((dtValue - otherDt).TotalHours) <= 14) // -12 till +14 is current timezone range according to wikipedia
				return ComparisonResult.Ambiguous;
			return dtValue < otherDt ? ComparisonResult.LessThan : ComparisonResult.GreaterThan;
		}

		public bool Equals(GfDateTime other)
		{
			return Year == other.Year && Month == other.Month && Day == other.Day && Hour == other.Hour &&
				   Minute == other.Minute && Second == other.Second && Kind == other.Kind;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is GfDateTime && Equals((GfDateTime)obj);
		}

		/// <summary>
		/// A Utc value is shifted by the zone's offset at that instant, e.g. 10:00 Utc at +02:00
		/// becomes 12:00 LocalPlayerTime; milliseconds come out as zero because ToDateTime uses
		/// whole seconds. A local value is returned unchanged, and any other Kind throws.
		/// </summary>
		public GfDateTime ToLocalPlayerTime(TimeZoneInfo tzi)
		{
			if (Kind == GfDateTimeKind.LocalPlayerTime)
				return this;
			if (Kind == GfDateTimeKind.Utc)
			{
				DateTime dt = ToDateTime();
				TimeSpan delta = tzi.GetUtcOffset(dt);
				DateTime shifted = dt.Add(delta);
				return new GfDateTime(shifted.Year, shifted.Month, shifted.Day, shifted.Hour, shifted.Minute,
					shifted.Second, shifted.Millisecond, GfDateTimeKind.LocalPlayerTime);
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// The reverse of ToLocalPlayerTime: the offset for the local wall time is subtracted, so
		/// 12:00 at +02:00 becomes 10:00 Utc.
		/// </summary>
		public GfDateTime ToUtc(TimeZoneInfo tzi)
		{
			if (Kind == GfDateTimeKind.Utc)
				return this;
			if (Kind == GfDateTimeKind.LocalPlayerTime)
			{
				DateTime dt = ToDateTime();
				TimeSpan delta = tzi.GetUtcOffset(dt);
				DateTime shifted = dt.Add(-delta);
				return new GfDateTime(shifted.Year, shifted.Month, shifted.Day, shifted.Hour, shifted.Minute,
					shifted.Second, shifted.Millisecond, GfDateTimeKind.Utc);
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// Hashes the same fields that equality compares, so values that are equal under Equals get
		/// the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = Year;
				hashCode = (hashCode * 397) ^ Month;
				hashCode = (hashCode * 397) ^ Day;
				hashCode = (hashCode * 397) ^ Hour;
				hashCode = (hashCode * 397) ^ Minute;
				hashCode = (hashCode * 397) ^ Second;
				hashCode = (hashCode * 397) ^ (int)Kind;
				return hashCode;
			}
		}

		/// <summary>
		/// ToDateTime maps Kind to Unspecified or Utc, and the internal constructor maps it back,
		/// so the kind is kept; the result has zero milliseconds, and a result before year 1 or
		/// after 9999 throws from DateTime.
		/// </summary>
		public GfDateTime Add(TimeSpan value)
		{
			return new GfDateTime(ToDateTime().Add(value));
		}

		public GfDateTime AddYears(int value)
		{
			return new GfDateTime(ToDateTime().AddYears(value));
		}

		public GfDateTime AddMonths(int value)
		{
			return new GfDateTime(ToDateTime().AddMonths(value));
		}

		/// <summary>
		/// Fractional values are allowed, e.g. 0.5 adds 12 hours.
		/// </summary>
		public GfDateTime AddDays(double value)
		{
			return new GfDateTime(ToDateTime().AddDays(value));
		}

		public GfDateTime AddHours(double value)
		{
			return new GfDateTime(ToDateTime().AddHours(value));
		}

		public GfDateTime AddMinutes(double value)
		{
			return new GfDateTime(ToDateTime().AddMinutes(value));
		}

		public GfDateTime AddSeconds(double value)
		{
			return new GfDateTime(ToDateTime().AddSeconds(value));
		}

		/// <summary>
		/// Milliseconds are left out, and only Utc gets the trailing Z, which ParseInternal reads
		/// back as Utc.
		/// </summary>
		public override string ToString()
		{
			return Kind == GfDateTimeKind.Utc
						? $"{Year:0000}-{Month:00}-{Day:00}T{Hour:00}:{Minute:00}:{Second:00}Z"
						: $"{Year:0000}-{Month:00}-{Day:00}T{Hour:00}:{Minute:00}:{Second:00}";
		}
		#region JSON

		void IGfJsonConvertible.WriteJson(JsonWriter writer, JsonSerializer serializer)
		{
			writer.WriteValue(ToString());
		}

		/// <summary>
		/// When the reader has already produced a DateTime, it goes through the internal
		/// constructor; any other token is read as text, and blank text maps to MinValue.
		/// </summary>
		object IGfJsonConvertible.ParseJson(JsonReader reader, JsonSerializer serializer) =>
			reader.Value is DateTime dt
				? new GfDateTime(dt)
				: Parse((string)reader.Value, true); // to deal with default(GfDateTime) magic
		#endregion
		#region IConvertible

		/// <summary>
		/// Only ToDateTime, ToString and ToType for DateTime are supported; every other
		/// IConvertible member throws NotSupportedException.
		/// </summary>
		TypeCode IConvertible.GetTypeCode()
		{
			return TypeCode.DateTime;
		}

		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			return ToSqlValue();
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		string IConvertible.ToString(IFormatProvider provider)
		{
			return ToString();
		}

		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			if (conversionType == typeof(DateTime))
				return ToSqlValue();
			throw new NotSupportedException();
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ADO.NET integration methods

		/// <summary>
		/// An Unspecified DateTime that keeps milliseconds but drops Kind, for passing to ADO.NET.
		/// </summary>
		public DateTime ToSqlValue()
		{
			return new DateTime(Year, Month, Day, Hour, Minute, Second, backing.Millisecond, DateTimeKind.Unspecified);
		}

		#endregion

		/// <summary>
		/// Maps Kind to a DateTimeKind for arithmetic and zone lookups; milliseconds are not
		/// carried over.
		/// </summary>
		private DateTime ToDateTime()
		{
			DateTimeKind kind;
			switch (Kind)
			{
				case GfDateTimeKind.LocalPlayerTime:
					kind = DateTimeKind.Unspecified;
					break;
				case GfDateTimeKind.Utc:
					kind = DateTimeKind.Utc;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return new DateTime(Year, Month, Day, Hour, Minute, Second, kind);
		}
		#region IXmlSerializable implementation

		/// <summary>
		/// A four-digit year, two-digit fields, optional fractional seconds and an optional
		/// trailing Z.
		/// </summary>
		private const string s_Pattern = @"^[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}\:[0-9]{2}\:[0-9]{2}(\.\d+)?Z?$";

		private void ParseInternal(string value)
		{
			if (!Regex.IsMatch(value, s_Pattern))
				throw new ArgumentException($"Value <{value}> is invalid. Valid format is <{s_Pattern}>");

			// With AdjustToUniversal, a trailing Z yields DateTimeKind.Utc and text without it
			// stays Unspecified, which decides Kind below.
			DateTime dt = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			if (dt.Kind == DateTimeKind.Utc)
			{
				dt = dt.ToUniversalTime();
				Kind = GfDateTimeKind.Utc;
			}
			else
			{
				Kind = GfDateTimeKind.LocalPlayerTime;
			}
			// Fractional seconds are dropped here, so a parsed value always has zero milliseconds.
			backing = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, DateTimeKind.Unspecified);
		}
		#endregion
	}
}
