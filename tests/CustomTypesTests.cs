/*
 * Checks the framework's date and time value types. It covers how GfDateTime parses, prints,
 * compares and converts between UTC and player time, and how the simple date, time and date-time
 * types validate and order their parts. It also checks that all of them survive a round trip
 * through Json.NET and DataContractSerializer. Holder gathers one value of each type so both
 * serializers are checked with the same sample, and AssertSameValues is the shared check, which
 * also requires each GfDateTime to keep its kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Peltara.Framework.CustomTypes;
using Xunit;

namespace Peltara.Framework.Tests
{
    public class CustomTypesTests
    {
        /// <summary>
        /// A fixed zone two hours ahead of UTC with no adjustment rules, so conversions below shift
        /// by exactly two hours all year.
        /// </summary>
        private static readonly TimeZoneInfo PlusTwo = TimeZoneInfo.CreateCustomTimeZone("PlusTwo", TimeSpan.FromHours(2), "PlusTwo", "PlusTwo");

        [DataContract]
        public class Holder
        {
            [DataMember] public GfDateTime Utc { get; set; }
            [DataMember] public GfDateTime Local { get; set; }
            [DataMember] public GfSimpleDate Date { get; set; }
            [DataMember] public GfSimpleTime Time { get; set; }
            [DataMember] public GfSimpleDateTime DateTime { get; set; }
            [DataMember] public GfDateTimeOffset Offset { get; set; }
        }

        /// <summary>
        /// Utc has a Z suffix and so UTC kind, while Local has none and so player-time kind. The
        /// date uses 29 February 2024 because 2024 is a leap year.
        /// </summary>
        private static Holder Sample() => new Holder
        {
            Utc = GfDateTime.Parse("2024-03-05T10:30:00Z"),
            Local = GfDateTime.Parse("2024-03-05T12:30:00"),
            Date = new GfSimpleDate(2024, 2, 29),
            Time = new GfSimpleTime(23, 59, 58),
            DateTime = new GfSimpleDateTime(2024, 3, 5, 9, 4, 0),
            Offset = new DateTimeOffset(2024, 3, 5, 10, 30, 0, TimeSpan.FromHours(2))
        };

        private static void AssertSameValues(Holder expected, Holder actual)
        {
            Assert.Equal(expected.Utc, actual.Utc);
            Assert.Equal(GfDateTimeKind.Utc, actual.Utc.Kind);
            Assert.Equal(expected.Local, actual.Local);
            Assert.Equal(GfDateTimeKind.LocalPlayerTime, actual.Local.Kind);
            Assert.Equal(expected.Date, actual.Date);
            Assert.Equal(expected.Time, actual.Time);
            Assert.Equal(expected.DateTime, actual.DateTime);
            // Offsets are compared by their UTC instant, so the test accepts a round trip that
            // changes the stored offset as long as the moment is kept.
            Assert.Equal(expected.Offset.UtcDateTime, actual.Offset.UtcDateTime);
        }

        [Fact]
        public void GfDateTime_ParseAndToString_RoundTripWithKind()
        {
            var utc = GfDateTime.Parse("2024-03-05T10:30:00Z");
            var local = GfDateTime.Parse("2024-03-05T10:30:00");

            Assert.Equal(GfDateTimeKind.Utc, utc.Kind);
            // A value parsed with Z prints with Z and one parsed without prints without, so the
            // kind survives ToString.
            Assert.Equal("2024-03-05T10:30:00Z", utc.ToString());
            Assert.Equal(GfDateTimeKind.LocalPlayerTime, local.Kind);
            Assert.Equal("2024-03-05T10:30:00", local.ToString());
            // Text with a space instead of T and no seconds is rejected.
            Assert.Throws<ArgumentException>(() => GfDateTime.Parse("2024-03-05 10:30"));
        }

        [Fact]
        public void GfDateTime_Constructor_RejectsOutOfRangeParts()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfDateTime(2023, 2, 29, 0, 0, 0, GfDateTimeKind.Utc));
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfDateTime(2024, 1, 1, 24, 0, 0, GfDateTimeKind.Utc));
            // A DateTime of local kind can't become player time and is refused.
            Assert.Throws<ArgumentException>(() => new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Local).ToGfDateTime(GfDateTimeKind.LocalPlayerTime));
        }

        [Fact]
        public void GfDateTime_CompareTo_IsAmbiguousAcrossKindsWithinFourteenHours()
        {
            var ten = GfDateTime.Parse("2024-03-05T10:00:00Z");

            Assert.Equal(ComparisonResult.Equal, ten.CompareTo(GfDateTime.Parse("2024-03-05T10:00:00Z")));
            Assert.Equal(ComparisonResult.LessThan, ten.CompareTo(GfDateTime.Parse("2024-03-05T11:00:00Z")));
            Assert.Equal(ComparisonResult.GreaterThan, ten.CompareTo(GfDateTime.Parse("2024-03-05T09:00:00Z")));
            // Across kinds the order is only known when the values are far enough apart. 20:00
            // player time is 10 hours after 10:00 UTC, a gap a zone offset of up to 14 hours could
            // cover, so the result is Ambiguous.
            Assert.Equal(ComparisonResult.Ambiguous, ten.CompareTo(GfDateTime.Parse("2024-03-05T20:00:00")));
            // 02:00 the next day is 16 hours after 10:00, beyond fourteen, so it is later whatever
            // the player's zone.
            Assert.Equal(ComparisonResult.LessThan, ten.CompareTo(GfDateTime.Parse("2024-03-06T02:00:00")));
        }

        [Fact]
        public void GfDateTime_ConvertsBetweenUtcAndPlayerTime()
        {
            var utc = GfDateTime.Parse("2024-03-05T23:30:00Z");

            var local = utc.ToLocalPlayerTime(PlusTwo);
            // 23:30 UTC plus two hours crosses midnight to 01:30 on 6 March, and converting back
            // gives the original UTC value.
            Assert.Equal(GfDateTime.Parse("2024-03-06T01:30:00"), local);
            Assert.Equal(utc, local.ToUtc(PlusTwo));

            var later = utc.AddHours(1);
            Assert.Equal(GfDateTime.Parse("2024-03-06T00:30:00Z"), later);
            // Adding hours keeps the UTC kind.
            Assert.Equal(GfDateTimeKind.Utc, later.Kind);
        }

        [Fact]
        public void GfDateTime_TypeConverter_ConvertsFromAndToString()
        {
            // Gets the TypeConverter registered for GfDateTime, the route that generic string
            // conversion takes.
            var converter = TypeDescriptor.GetConverter(typeof(GfDateTime));
            var value = (GfDateTime)converter.ConvertFromInvariantString("2024-03-05T10:30:00Z");

            Assert.Equal(GfDateTime.Parse("2024-03-05T10:30:00Z"), value);
            Assert.Equal("2024-03-05T10:30:00Z", converter.ConvertToInvariantString(value));
        }

        [Fact]
        public void CustomTypes_JsonRoundTrip()
        {
            var sample = Sample();

            // Serializes with Json.NET's default settings and reads the text back into a new
            // Holder.
            AssertSameValues(sample, JsonConvert.DeserializeObject<Holder>(JsonConvert.SerializeObject(sample)));
        }

        private static Holder XmlRoundTrip(Holder holder)
        {
            var serializer = new DataContractSerializer(typeof(Holder));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, holder);
            // Rewinds so ReadObject starts at the beginning of what WriteObject wrote.
            stream.Position = 0;
            return (Holder)serializer.ReadObject(stream);
        }

        [Fact]
        public void CustomTypes_XmlRoundTripThroughDataContractSerializer()
        {
            AssertSameValues(Sample(), XmlRoundTrip(Sample()));
        }

        [Fact]
        public void GfDateTimeOffset_XmlReadsEmptyValueBackWestOfUtc()
        {
            // TZ sets the local zone on Unix-like systems, and ClearCachedData makes
            // TimeZoneInfo.Local read it again. The finally block restores both so later tests see
            // the original zone.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // A default Holder's Offset must come back as DateTimeOffset.MinValue even with a
                // local zone behind UTC, where the minimum instant expressed in local time would
                // lie before year 1.
                Assert.Equal(DateTimeOffset.MinValue, XmlRoundTrip(new Holder()).Offset.DateTimeOffset);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void SimpleTypes_ValidateParts()
        {
            Assert.Equal(29, new GfSimpleDate(2024, 2, 29).Day);
            // Each simple type rejects parts that don't form a real value: 29 February outside a
            // leap year, hour 24, and a time span of a whole day.
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfSimpleDate(2023, 2, 29));
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfSimpleTime(24, 0, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfSimpleDateTime(2023, 2, 29, 0, 0, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new GfSimpleTime(TimeSpan.FromDays(1)));
        }

        [Fact]
        public void SimpleTypes_OrderByValue()
        {
            Assert.True(new GfSimpleDate(2024, 1, 31) < new GfSimpleDate(2024, 2, 1));
            Assert.True(new GfSimpleDate(2024, 2, 1) >= new GfSimpleDate(2024, 2, 1));
            Assert.True(new GfSimpleTime(9, 0, 0) < new GfSimpleTime(10, 0, 0));
            Assert.True(new GfSimpleTime(10, 0, 0) > new GfSimpleTime(9, 59, 59));
            Assert.True(new GfSimpleDateTime(2024, 1, 1, 23, 0, 0) < new GfSimpleDateTime(2024, 1, 2, 0, 0, 0));
            Assert.True(new GfSimpleDateTime(2024, 1, 2, 0, 0, 0) <= new GfSimpleDateTime(2024, 1, 2, 0, 0, 0));
        }

        [Fact]
        public void SimpleTypes_ConvertToDateTime()
        {
            Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(new GfSimpleDate(2024, 3, 5)));
            // A time-only value converts to that time on 1 January 1900.
            Assert.Equal(new DateTime(1900, 1, 1, 9, 4, 5), Convert.ToDateTime(new GfSimpleTime(9, 4, 5)));
            Assert.Equal(new DateTime(2024, 3, 5, 9, 4, 5), Convert.ToDateTime(new GfSimpleDateTime(2024, 3, 5, 9, 4, 5)));
        }

        [Fact]
        public void GfDateTimeOffset_MapsNearMinimumToMinValue()
        {
            // 3 January of year 1 maps to DateTimeOffset.MinValue rather than keeping its own day.
            Assert.Equal(DateTimeOffset.MinValue, new GfDateTimeOffset(new DateTime(1, 1, 3)).DateTimeOffset);
        }

        [Fact]
        public void CompositeKey_EqualItemsFindSameEntry()
        {
            var map = new Dictionary<CompositeKey<int, string>, string> { [new CompositeKey<int, string>(1, "a")] = "found" };

            // A separately built key with equal items finds the entry, so equality and hashing go
            // by the items, not by reference.
            Assert.Equal("found", map[new CompositeKey<int, string>(1, "a")]);
        }
    }
}
