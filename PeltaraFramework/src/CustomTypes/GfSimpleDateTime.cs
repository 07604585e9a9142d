using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Peltara.Framework.CustomTypes.Converters;
using Newtonsoft.Json;

namespace Peltara.Framework.CustomTypes
{
    /// <summary>
    /// This is a pared-down replacement for the DateTime class that
    /// is not time-zone aware and serializes into a string format
    /// for consistency
    /// </summary>
    [XmlSchemaProvider("MySchema")]
    [JsonConverter(typeof(GfJsonConverter<GfSimpleDateTime>))]
    public struct GfSimpleDateTime : IXmlSerializable, IConvertible, IGfJsonConvertible
    {
        /// <summary>
        /// Backing field that stores the actual date
        /// </summary>
        private DateTime backing;

        /// <summary>
        /// Creates a new instance and validates values
        /// </summary>
        /// <param name="year">The year for the date</param>
        /// <param name="month">The month for the date</param>
        /// <param name="day">The day for the date</param>
        /// <param name="hour">The hour for the time</param>
        /// <param name="minute">The minute for the time</param>
        /// <param name="second">The second for the time</param>
        public GfSimpleDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            // Year, month and day are checked first because DaysInMonth below needs a valid year
            // and month.
            if(year < 1)
                throw new ArgumentOutOfRangeException("year", year, "Value must be 1 or higher");

            if(month < 1 || month > 12)
                throw new ArgumentOutOfRangeException("month", month, "Value must be between 1 and 12");

            if(day < 1 || day > DateTime.DaysInMonth(year, month))
                throw new ArgumentOutOfRangeException("day", day, "Value must be between 1 and " + DateTime.DaysInMonth(year, month));

            if(hour < 0 || hour > 23)
                throw new ArgumentOutOfRangeException("hour", hour, "Value must be between 0 and 23");

            if(minute < 0 || minute > 59)
                throw new ArgumentOutOfRangeException("minute", minute, "Value must be between 0 and 59");

            // Seconds stop at 59, so a leap second of 60 is rejected here instead of being rolled
            // over into the next minute.
            if(second < 0 || second > 59)
                throw new ArgumentOutOfRangeException("second", second, "Value must be between 0 and 59");

            this.backing = new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Creates a new instance based on a date time object
        /// </summary>
        /// <param name="dateTime">The date time to base this instance on</param>
        public GfSimpleDateTime(DateTime dateTime) : this(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second)
        { }

        /// <summary>
        /// The year for the date
        /// </summary>
        public int Year
        {
            get
            {
                return this.backing.Year;
            }
        }

        /// <summary>
        /// The month for the date
        /// </summary>
        public int Month
        {
            get
            {
                return this.backing.Month;
            }
        }

        /// <summary>
        /// The day for the date
        /// </summary>
        public int Day
        {
            get
            {
                return this.backing.Day;
            }
        }

        /// <summary>
        /// The hour for the time
        /// </summary>
        public int Hour
        {
            get
            {
                return this.backing.Hour;
            }
        }

        /// <summary>
        /// The minute for the time
        /// </summary>
        public int Minute
        {
            get
            {
                return this.backing.Minute;
            }
        }

        /// <summary>
        /// The second for the time
        /// </summary>
        public int Second
        {
            get
            {
                return this.backing.Second;
            }
        }

        /// <summary>
        /// Whether or not the dates/times are the same
        /// </summary>
        /// <param name="d1">First to compare</param>
        /// <param name="d2">Second to compare</param>
        /// <returns>True if they're equal, false otherwise</returns>
        public static bool operator ==(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            // Equality is compared field by field down to the second. A default instance reads as
            // 0001-01-01T00:00:00.
            return d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day && d1.Hour == d2.Hour && d1.Minute == d2.Minute && d1.Second == d2.Second;
        }

        /// <summary>
        /// Whether or not the dates/times are different
        /// </summary>
        /// <param name="d1">First to compare</param>
        /// <param name="d2">Second to compare</param>
        /// <returns>True if they're different, false otherwise</returns>
        public static bool operator !=(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            return d1.Year != d2.Year || d1.Month != d2.Month || d1.Day != d2.Day || d1.Hour != d2.Hour || d1.Minute != d2.Minute || d1.Second != d2.Second;
        }

        /// <summary>
        /// Whether or not the first instance is dated/timed equal to or before the second instance
        /// </summary>
        /// <param name="d1">The first instance</param>
        /// <param name="d2">The second instance</param>
        /// <returns>True if the first instance is equal or before the second, false otherwise</returns>
        public static bool operator <=(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            // Ordering converts to DateTime, which never carries sub-second parts here, so the
            // comparison is consistent with equality.
            return d1.ToDateTime() <= d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first instance is dated/timed equal to or after the second instance
        /// </summary>
        /// <param name="d1">The first instance</param>
        /// <param name="d2">The second instance</param>
        /// <returns>True if the first instance is equal or after the second, false otherwise</returns>
        public static bool operator >=(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            return d1.ToDateTime() >= d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first instance is dated/timed before the second instance
        /// </summary>
        /// <param name="d1">The first instance</param>
        /// <param name="d2">The second instance</param>
        /// <returns>True if the first instance is before the second, false otherwise</returns>
        public static bool operator <(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            return d1.ToDateTime() < d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first instance is dated/timed after the second instance
        /// </summary>
        /// <param name="d1">The first instance</param>
        /// <param name="d2">The second instance</param>
        /// <returns>True if the first instance is after the second, false otherwise</returns>
        public static bool operator >(GfSimpleDateTime d1, GfSimpleDateTime d2)
        {
            return d1.ToDateTime() > d2.ToDateTime();
        }

        /// <summary>
        /// Gets an xml schema type that defines the required format for GfSimpleDateTime
        /// </summary>
        /// <param name="xs">The schema set to add to</param>
        /// <returns>The schema that just got added</returns>
        public static XmlQualifiedName MySchema(XmlSchemaSet xs)
        {
            const string xsd = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xs:schema targetNamespace=""http://tempuri.org/XMLSchema.xsd""
    elementFormDefault=""qualified""
    xmlns=""http://tempuri.org/XMLSchema.xsd""
    xmlns:mstns=""http://tempuri.org/XMLSchema.xsd""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
>
    <xs:simpleType name=""GfSimpleDateTime"">
        <xs:restriction base=""xs:string"">
            <xs:pattern value=""[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}\:[0-9]{2}\:[0-9]{2}""/>
        </xs:restriction>
    </xs:simpleType>
</xs:schema>
";

            // As with the date type, this adds to the caller's schema set and replaces its
            // XmlResolver.
            XmlSchema schema = XmlSchema.Read(new StringReader(xsd), null);
            xs.XmlResolver = new XmlUrlResolver();
            xs.Add(schema);

            return new XmlQualifiedName("GfSimpleDateTime", "http://tempuri.org/XMLSchema.xsd");
        }

        /// <summary>
        /// Returns schema via the schemaprovider (which is also the recommended approach), so this does nothing
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Whether or not the passed in instance has the same values as this one 
        /// </summary>
        /// <param name="other">The instance to compare against</param>
        /// <returns>True if they're equal, false otherwise</returns>
        public bool Equals(GfSimpleDateTime other)
        {
            return this.Year == other.Year && this.Month == other.Month && this.Day == other.Day && this.Hour == other.Hour && this.Minute == other.Minute && this.Second == other.Second;
        }

        /// <summary>
        /// Whether or not the passed in object has the same values as this one
        /// </summary>
        /// <param name="obj">The object to compare against</param>
        /// <returns>True if they're equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;

            return obj is GfSimpleDateTime && this.Equals((GfSimpleDateTime)obj);
        }

        /// <summary>
        /// Returns this instance's hash code
        /// </summary>
        /// <returns>the hash code</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // The six fields are chained with the same multiply-by-397 and XOR mix. The
                // unchecked block lets the result wrap on overflow.
                return (((((this.Year * 397) ^ this.Month) * 397 ^ this.Day) * 397 ^ this.Hour) * 397 ^ this.Minute) * 397 ^ this.Second;
            }
        }

        /// <summary>
        /// Reads XML content into this instance
        /// </summary>
        /// <param name="reader">The XML reader to read from</param>
        /// <exception cref="FormatException">if the element content is not a date/time in the yyyy-MM-ddTHH:mm:ss format</exception>
        public void ReadXml(XmlReader reader)
        {
            // The format is the literal T-separated yyyy-MM-ddTHH:mm:ss with no time zone and no
            // fractional seconds. Any other text throws FormatException.
            DateTime d = DateTime.ParseExact(reader.ReadElementContentAsString(), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            this.backing = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
        }

        /// <summary>
        /// Writes XML content in this instance
        /// </summary>
        /// <param name="writer">The XML writer to write to</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteValue(this.ToString());
        }

        /// <summary>
        /// Converts this instance to a system date time. Very useful for interacting with most existing C# date functionality.
        /// </summary>
        /// <returns>The converted date</returns>
        public DateTime ToDateTime()
        {
            return new DateTime(this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second);
        }

        /// <summary>
        /// Converts this instance into its string representation
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            // This has the same fixed layout as the parse format and the schema pattern, for
            // example 2024-03-05T09:04:00, so the output reads back through ReadXml and ParseJson.
            return $"{this.Year:0000}-{this.Month:00}-{this.Day:00}T{this.Hour:00}:{this.Minute:00}:{this.Second:00}";
        }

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
            return this.ToDateTime();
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

        /// <summary>
        /// Unlike GfSimpleDate and GfSimpleTime, this type throws when asked for a string through
        /// IConvertible. Callers have to use ToString directly.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if(conversionType == typeof(DateTime))
                return this.ToDateTime();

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

        void IGfJsonConvertible.WriteJson(JsonWriter writer, JsonSerializer serializer)
        {
            writer.WriteValue(this.ToString());
        }

        object IGfJsonConvertible.ParseJson(JsonReader reader, JsonSerializer serializer)
        {
            // xamarin has some issues deserializing date formats the way that they are supposed to
            if(reader.Value is DateTime)
                return new GfSimpleDateTime((DateTime)reader.Value);

            // Only the exact yyyy-MM-ddTHH:mm:ss text is accepted. A value with a zone suffix or
            // fractional seconds throws FormatException.
            return new GfSimpleDateTime(DateTime.ParseExact((string)reader.Value, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
