using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Peltara.Framework.CustomTypes.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Peltara.Framework.CustomTypes
{
    /// <summary>
    /// This is a pared-down replacement for the DateTime class that
    /// is not time-zone aware and serializes into a string format
    /// for consistency
    /// </summary>
    [XmlSchemaProvider("MySchema")]
    [XmlType(Namespace = "http://tempuri.org/XMLSchema.xsd")]
    [JsonConverter(typeof(GfJsonConverter<GfSimpleDate>))]
    public struct GfSimpleDate : IXmlSerializable, IConvertible, IGfJsonConvertible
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
        public GfSimpleDate(int year, int month, int day)
        {
            // The checks run in this order because DateTime.DaysInMonth below needs a valid year
            // and month, and would throw its own exception naming a different argument if given
            // bad ones.
            if(year < 1)
                throw new ArgumentOutOfRangeException("year", year, "Value must be 1 or higher");

            if(month < 1 || month > 12)
                throw new ArgumentOutOfRangeException("month", month, "Value must be between 1 and 12");

            // DaysInMonth covers leap years, so February 29 is accepted for 2024 but rejected for
            // 2023.
            if(day < 1 || day > DateTime.DaysInMonth(year, month))
                throw new ArgumentOutOfRangeException("day", day, "Value must be between 1 and " + DateTime.DaysInMonth(year, month));

            // The backing value always has a zero time of day, so comparisons through ToDateTime
            // depend on the date alone.
            this.backing = new DateTime(year, month, day);
        }

        /// <summary>
        /// Creates a new instance based on a DateTime object
        /// </summary>
        /// <param name="d">Date to copy</param>
        private GfSimpleDate(DateTime d) : this(d.Year, d.Month, d.Day) { }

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
        /// Whether or not the two dates have the same values
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if they're equal, false otherwise</returns>
        public static bool operator ==(GfSimpleDate d1, GfSimpleDate d2)
        {
            // Equality is compared field by field and never looks at time or Kind. A default
            // instance reads as 0001-01-01, which is equal to new GfSimpleDate(1, 1, 1).
            return d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day;
        }

        /// <summary>
        /// Whether or not the two dates have different values
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if they're not equal, false otherwise</returns>
        public static bool operator !=(GfSimpleDate d1, GfSimpleDate d2)
        {
            return d1.Year != d2.Year || d1.Month != d2.Month || d1.Day != d2.Day;
        }

        /// <summary>
        /// Whether or not the first date is before or equal to the second one
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool operator <=(GfSimpleDate d1, GfSimpleDate d2)
        {
            // Ordering converts to DateTime, and that DateTime always has midnight as its time, so
            // only the calendar date is compared.
            return d1.ToDateTime() <= d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first date is after or equal to the second one
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool operator >=(GfSimpleDate d1, GfSimpleDate d2)
        {
            return d1.ToDateTime() >= d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first date is strictly before the date
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool operator <(GfSimpleDate d1, GfSimpleDate d2)
        {
            return d1.ToDateTime() < d2.ToDateTime();
        }

        /// <summary>
        /// Whether or not the first date is strictly after the second date
        /// </summary>
        /// <param name="d1">Date to compare</param>
        /// <param name="d2">Date to compare</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool operator >(GfSimpleDate d1, GfSimpleDate d2)
        {
            return d1.ToDateTime() > d2.ToDateTime();
        }

        /// <summary>Creates a GfDateTime from a GfSimpleDate with its time set to 12 Midnight.</summary>
        /// <param name="dt">GfSimpleDate structure to convert to a GfDateTime object</param>
        public static implicit operator GfDateTime(GfSimpleDate dt)
        {
            // The result has midnight as its time and the LocalPlayerTime kind. For example,
            // 2024-03-05 becomes 2024-03-05 00:00:00.
            return new GfDateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, GfDateTimeKind.LocalPlayerTime);
        }

        /// <summary>
        /// Gets an xml schema type that defines the required format for GfSimpleDate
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
    <xs:simpleType name=""GfSimpleDate"">
        <xs:restriction base=""xs:string"">
            <xs:pattern value=""[0-9]{4}-[0-9]{2}-[0-9]{2}""/>
        </xs:restriction>
    </xs:simpleType>
</xs:schema>
";

            // The schema is built from the constant text on every call and then added to the
            // caller's schema set. The set's XmlResolver is replaced as part of this.
            XmlSchema schema = XmlSchema.Read(new StringReader(xsd), null);
            xs.XmlResolver = new XmlUrlResolver();
            xs.Add(schema);

            // This name has to match the simpleType name inside the xsd text above, or the schema
            // provider will not resolve the type.
            return new XmlQualifiedName("GfSimpleDate", "http://tempuri.org/XMLSchema.xsd");
        }

        /// <summary>
        /// Reports the date type code
        /// </summary>
        /// <returns>TypeCode.DateTime</returns>
        TypeCode IConvertible.GetTypeCode()
        {
            // The type reports DateTime as its type code, but only ToDateTime, ToString and
            // ToType(DateTime) actually convert. Every other IConvertible member throws
            // NotSupportedException.
            return TypeCode.DateTime;
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts this to a DateTime instance
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>The converted date</returns>
        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            return ToDateTime();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts this date to its string representation
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>The string value</returns>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        /// <summary>
        /// Converts to the specified type (DateTime)
        /// </summary>
        /// <param name="conversionType">The type to convert to</param>
        /// <param name="provider">Unused</param>
        /// <returns>The converted value</returns>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // DateTime is the only target type that ToType supports. Anything else, including
            // string, throws.
            if(conversionType == typeof(DateTime))
                return ToDateTime();

            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="provider">Unused</param>
        /// <returns>Throws an exception</returns>
        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serializes to a string
        /// </summary>
        /// <param name="writer">The writer to write the value to</param>
        /// <param name="serializer">Unused</param>
        void IGfJsonConvertible.WriteJson(JsonWriter writer, JsonSerializer serializer)
        {
            writer.WriteValue(this.ToString());
        }

        /// <summary>
        /// Converts from a string
        /// </summary>
        /// <param name="reader">The reader holding the value</param>
        /// <param name="serializer">Unused</param>
        /// <returns>the deserialized date</returns>
        object IGfJsonConvertible.ParseJson(JsonReader reader, JsonSerializer serializer)
        {
            // xamarin has some issues deserializing date formats the way that they are supposed to
            if(reader.Value is DateTime)
                return new GfSimpleDate((DateTime)reader.Value);

            // The text must match yyyy-MM-dd exactly. Otherwise ParseExact throws FormatException,
            // and a non-string token value fails at the cast. An empty string never gets here
            // because the converter returns null for it first.
            return new GfSimpleDate(DateTime.ParseExact((string)reader.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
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
        /// Reads XML content into this instance
        /// </summary>
        /// <param name="reader">The XML reader to read from</param>
        /// <exception cref="FormatException">if the element content is not a date in the yyyy-MM-dd format</exception>
        public void ReadXml(XmlReader reader)
        {
            // The format is the same exact yyyy-MM-dd used for JSON, so XML and JSON accept the
            // same text.
            DateTime d = DateTime.ParseExact(reader.ReadElementContentAsString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Assigning the backing field directly skips the constructor's checks, but ParseExact
            // has already rejected dates that do not exist.
            this.backing = new DateTime(d.Year, d.Month, d.Day);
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
        /// Whether or not the passed in instance has the same values as this one 
        /// </summary>
        /// <param name="other">The instance to compare against</param>
        /// <returns>True if they're equal, false otherwise</returns>
        public bool Equals(GfSimpleDate other)
        {
            return this.Year == other.Year && this.Month == other.Month && this.Day == other.Day;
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

            return obj is GfSimpleDate && this.Equals((GfSimpleDate)obj);
        }

        /// <summary>
        /// Returns this instance's hash code
        /// </summary>
        /// <returns>the hash code</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 mixes in each field before the next one is XORed in. The
                // unchecked block lets the large year values wrap around instead of throwing. For
                // example, 2024-03-05 gives ((2024*397)^3)*397^5.
                return ((this.Year * 397) ^ this.Month) * 397 ^ this.Day;
            }
        }

        /// <summary>
        /// Adds a number of years to this instance
        /// </summary>
        /// <param name="value">How many years to add</param>
        /// <returns>A new instance with the added value. A strict value type behavior.</returns>
        public GfSimpleDate AddYears(int value)
        {
            // The result goes back through the constructor. AddMonths and AddYears clamp to the
            // last valid day, so Jan 31 plus one month gives Feb 28 or Feb 29. A result outside
            // DateTime's range throws ArgumentOutOfRangeException.
            return new GfSimpleDate(this.ToDateTime().AddYears(value));
        }

        /// <summary>
        /// Adds a number of months to this instance
        /// </summary>
        /// <param name="value">How many months to add</param>
        /// <returns>A new instance with the added value. A strict value type behavior.</returns>
        public GfSimpleDate AddMonths(int value)
        {
            return new GfSimpleDate(this.ToDateTime().AddMonths(value));
        }

        /// <summary>
        /// Adds a number of days to this instance
        /// </summary>
        /// <param name="value">How many days to add</param>
        /// <returns>A new instance with the added value. A strict value type behavior.</returns>
        public GfSimpleDate AddDays(double value)
        {
            // A fractional value can land partway through a day, but only the date part survives
            // the constructor. So 2024-03-05 plus 1.9 days gives 2024-03-06.
            return new GfSimpleDate(this.ToDateTime().AddDays(value));
        }

        /// <summary>
        /// Converts this instance to a system date time. Very useful for interacting with most existing C# date functionality.
        /// </summary>
        /// <returns>The converted date</returns>
        public DateTime ToDateTime()
        {
            return new DateTime(this.Year, this.Month, this.Day);
        }

        /// <summary>
        /// Converts this instance into its string representation
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            // The fields are zero-padded to a fixed width that matches the schema pattern. For
            // example, year 5, month 3, day 7 becomes 0005-03-07.
            return string.Format("{0:0000}-{1:00}-{2:00}", this.Year, this.Month, this.Day);
        }
    }
}
