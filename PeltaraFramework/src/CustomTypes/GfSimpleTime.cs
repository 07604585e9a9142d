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
    /// This is a pared-down replacement for the TimeSpan class that
    /// serializes into a string format for consistency
    /// </summary>
    [XmlSchemaProvider("MySchema")]
    [JsonConverter(typeof(GfJsonConverter<GfSimpleTime>))]
    public struct GfSimpleTime : IXmlSerializable, IConvertible, IGfJsonConvertible
    {
        /// <summary>
        /// Backing field that stores the actual time
        /// </summary>
        private TimeSpan backing;

        /// <summary>
        /// Creates a new instance and validates values
        /// </summary>
        /// <param name="hour">The hour for the time</param>
        /// <param name="minute">The minute for the time</param>
        /// <param name="second">The second for the time</param>
        public GfSimpleTime(int hour, int minute, int second)
        {
            if(hour < 0 || hour > 23)
                throw new ArgumentOutOfRangeException("hour", hour, "Value must be between 0 and 23");

            if(minute < 0 || minute > 59)
                throw new ArgumentOutOfRangeException("minute", minute, "Value must be between 0 and 59");

            if(second < 0 || second > 59)
                throw new ArgumentOutOfRangeException("second", second, "Value must be between 0 and 59");

            // Because every component is in range, the backing TimeSpan always lies between
            // 00:00:00 and 23:59:59.
            this.backing = new TimeSpan(hour, minute, second);
        }

        /// <summary>
        /// Creates a new instance based on a time span
        /// </summary>
        /// <param name="timeSpan">The time span this instance should inherit from</param>
        /// <exception cref="ArgumentOutOfRangeException">If the timespan is negative or covers more than one day</exception>
        public GfSimpleTime(TimeSpan timeSpan) : this(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds)
        {
            // 86,400 seconds is one full day. The span must satisfy 0 <= span < 86400 seconds, and
            // milliseconds are discarded.
            if(timeSpan.TotalSeconds >= 1 * 24 * 60 * 60 || timeSpan.TotalSeconds < 0)
                throw new ArgumentOutOfRangeException("timeSpan", timeSpan, "Value must be between 00:00:00 and 23:59:59");
        }

        /// <summary>
        /// The minimum value for time
        /// </summary>
        public static GfSimpleTime MinValue
        {
            get
            {
                // The default struct value is 00:00:00. This is equal to new GfSimpleTime(0, 0,
                // 0).
                return new GfSimpleTime();
            }
        }

        /// <summary>
        /// The maximum value for time
        /// </summary>
        public static GfSimpleTime MaxValue
        {
            get
            {
                return new GfSimpleTime(23, 59, 59);
            }
        }

        /// <summary>
        /// The hour for the day
        /// </summary>
        public int Hour
        {
            get
            {
                return this.backing.Hours;
            }
        }

        /// <summary>
        /// The minute for the hour
        /// </summary>
        public int Minute
        {
            get
            {
                return this.backing.Minutes;
            }
        }

        /// <summary>
        /// The second for the minute
        /// </summary>
        public int Second
        {
            get
            {
                return this.backing.Seconds;
            }
        }

        /// <summary>
        /// Converts from a system time to our type
        /// </summary>
        /// <param name="dt">The time to convert</param>
        /// <returns>The instance of our type</returns>
        public static explicit operator GfSimpleTime(DateTime dt)
        {
            // TimeOfDay is always less than one day, so this conversion does not trip the range
            // check.
            return new GfSimpleTime(dt.TimeOfDay);
        }

        /// <summary>
        /// Whether or not the first time is before or equal to the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time is before or equal to the second one, false otherwise</returns>
        public static bool operator <=(GfSimpleTime x, GfSimpleTime y)
        {
            return x.ToTimeSpan() <= y.ToTimeSpan();
        }

        /// <summary>
        /// Whether or not the first time is after or equal to the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time is after or equal to the second one, false otherwise</returns>
        public static bool operator >=(GfSimpleTime x, GfSimpleTime y)
        {
            return x.ToTimeSpan() >= y.ToTimeSpan();
        }

        /// <summary>
        /// Whether the first time is strictly after the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time is strictly after the second one, false otherwise</returns>
        public static bool operator >(GfSimpleTime x, GfSimpleTime y)
        {
            return x.ToTimeSpan() > y.ToTimeSpan();
        }

        /// <summary>
        /// Whether the first time is strictly before the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time is strictly before the second one, false otherwise</returns>
        public static bool operator <(GfSimpleTime x, GfSimpleTime y)
        {
            return x.ToTimeSpan() < y.ToTimeSpan();
        }

        /// <summary>
        /// Whether the first time is equal to the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time equal to the second one, false otherwise</returns>
        public static bool operator ==(GfSimpleTime x, GfSimpleTime y)
        {
            // Equality and ordering go through ToTimeSpan, and so does Equals through the backing
            // field. Both only ever hold whole seconds, so the operators and Equals agree.
            return x.ToTimeSpan() == y.ToTimeSpan();
        }

        /// <summary>
        /// Whether the first time is different from the second time
        /// </summary>
        /// <param name="x">The first time</param>
        /// <param name="y">The second time</param>
        /// <returns>True if the first time different from the second one, false otherwise</returns>
        public static bool operator !=(GfSimpleTime x, GfSimpleTime y)
        {
            return x.ToTimeSpan() != y.ToTimeSpan();
        }

        /// <summary>
        /// Gets an xml schema type that defines the required format for GfSimpleTime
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
    <xs:simpleType name=""GfSimpleTime"">
        <xs:restriction base=""xs:string"">
            <xs:pattern value=""[0-9]{2}\:[0-9]{2}\:[0-9]{2}""/>
        </xs:restriction>
    </xs:simpleType>
</xs:schema>
";

            XmlSchema schema = XmlSchema.Read(new StringReader(xsd), null);
            xs.XmlResolver = new XmlUrlResolver();
            xs.Add(schema);

            return new XmlQualifiedName("GfSimpleTime", "http://tempuri.org/XMLSchema.xsd");
        }

        /// <summary>
        /// Checks to see if the passed in instance is equal to this one
        /// </summary>
        /// <param name="other">The instance to compare to</param>
        /// <returns>True if they are, false otherwise</returns>
        public bool Equals(GfSimpleTime other)
        {
            return this.backing.Equals(other.backing);
        }

        /// <summary>
        /// Checks to see if the passed in instance is an instance of this type and has
        /// the same value as this instance 
        /// </summary>
        /// <param name="obj">The object to be compared</param>
        /// <returns>True if they are, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;

            return obj is GfSimpleTime && this.Equals((GfSimpleTime)obj);
        }

        /// <summary>
        /// Gets this instance's hashcode
        /// </summary>
        /// <returns>The hashcode</returns>
        public override int GetHashCode()
        {
            return this.backing.GetHashCode();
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
        /// <exception cref="FormatException">if the element content is not a valid time</exception>
        public void ReadXml(XmlReader reader)
        {
            // TimeSpan.Parse accepts more forms than the schema pattern, such as 1.02:03:04 or 5.
            // Only the hour, minute and second components are kept, so a days part is dropped
            // silently instead of rejected.
            TimeSpan t = TimeSpan.Parse(reader.ReadElementContentAsString(), CultureInfo.InvariantCulture);
            this.backing = new TimeSpan(t.Hours, t.Minutes, t.Seconds);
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
        /// Converts this instance to a time span. Useful for doing math with this type
        /// and most places in .NET where letting the user input a time value (such as UI
        /// time pickers)
        /// </summary>
        /// <returns>The converted value</returns>
        public TimeSpan ToTimeSpan()
        {
            return new TimeSpan(0, this.Hour, this.Minute, this.Second);
        }

        /// <summary>
        /// Converts the instance to its string value
        /// </summary>
        /// <returns>The string value of this instance</returns>
        public override string ToString()
        {
            return $"{this.Hour:00}:{this.Minute:00}:{this.Second:00}";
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
            // IConvertible needs a full date, so the time is placed on the fixed date 1900-01-01.
            // Callers should read only the time part.
            return new DateTime(1900, 1, 1, this.Hour, this.Minute, this.Second);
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
            return this.ToString();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if(conversionType == typeof(TimeSpan))
                return this.ToTimeSpan();

            if(conversionType == typeof(DateTime))
                return ((IConvertible)this).ToDateTime(provider);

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
                return new GfSimpleTime(((DateTime)reader.Value).TimeOfDay);

            // Unlike ReadXml, this path goes through the TimeSpan constructor. A parsed value with
            // a days part, such as 1.02:00:00, throws ArgumentOutOfRangeException here instead of
            // being truncated.
            return new GfSimpleTime(TimeSpan.Parse((string)reader.Value, CultureInfo.InvariantCulture));
        }
    }
}
