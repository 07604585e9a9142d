/*
 * Reads typed values from the application's appSettings section. Get looks up the key through
 * ConfigurationManager and, when it is present, hands the raw string to Convert, which picks a
 * System.Convert routine by the type code of T and parses with the invariant culture. Only a
 * missing key yields the caller's default. A key that is present but does not parse throws instead
 * of falling back.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace Peltara.Framework.Configuration
{
	public static class AppConfig
	{
		#region Public Methods

		/// <summary>
		///     Get a key on the AppConfig
		/// </summary>
		/// <typeparam name="T">the return type</typeparam>
		/// <param name="key">the key to search for</param>
		/// <param name="defaultValue">the value to return if key not found</param>
		/// <returns>a instance of <see cref="T" /></returns>
		public static T Get<T>(string key, T defaultValue) where T : IConvertible
		{
			var s = ConfigurationManager.AppSettings[key];
			// Only an absent key returns the default; an empty value is still passed to Convert,
			// where a numeric T makes it throw.
			if (s == null)
			{
				return defaultValue;
			}

			return Convert<T>(s);
		}
		#endregion

		#region private Methods

		/// <summary>
		///     Converts to a value of the specified type
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when an invalid value for type is passed.</exception>
		/// <typeparam name="T">the target type</typeparam>
		/// <param name="value">the string value</param>
		/// <returns>
		///     builtin T data types are converted using <see cref="Convert" />,
		///     any other type throws
		/// </returns>
		private static T Convert<T>(string value) where T : IConvertible
		{
			// Each branch boxes its concrete result through object so it can be cast back to T;
			// the cast cannot fail because the branch matches T's type code. For example,
			// Get<double>("Rate", 1.0) with the stored value "1.5" returns 1.5 even when the
			// thread culture uses a decimal comma.
			switch (Type.GetTypeCode(typeof (T)))
			{
				case TypeCode.Boolean:
					return (T)(object)System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
				case TypeCode.Byte:
					return (T)(object)System.Convert.ToByte(value, CultureInfo.InvariantCulture);
				case TypeCode.Char:
					return (T)(object)System.Convert.ToChar(value, CultureInfo.InvariantCulture);
				case TypeCode.DateTime:
					return (T)(object)System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
				case TypeCode.Decimal:
					return (T)(object)System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				case TypeCode.Double:
					return (T)(object)System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case TypeCode.Int16:
					return (T)(object)System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
				case TypeCode.Int32:
					return (T)(object)System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
				case TypeCode.Int64:
					return (T)(object)System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
				case TypeCode.SByte:
					return (T)(object)System.Convert.ToSByte(value, CultureInfo.InvariantCulture);
				case TypeCode.Single:
					return (T)(object)System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
				case TypeCode.String:
					// Strings are returned as stored, with no parsing or culture applied.
					return (T)(object)value;
				case TypeCode.UInt16:
					return (T)(object)System.Convert.ToUInt16(value, CultureInfo.InvariantCulture);
				case TypeCode.UInt32:
					return (T)(object)System.Convert.ToUInt32(value, CultureInfo.InvariantCulture);
				case TypeCode.UInt64:
					return (T)(object)System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
				// T is constrained only to IConvertible, so a T whose type code has no case, such
				// as Object when T is the IConvertible interface itself, reaches this throw.
				case TypeCode.Empty:
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		#endregion
	}
}
