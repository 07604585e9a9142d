/*
 * Reads typed values from an IDataReader by column name or index, turning DBNull into default(T)
 * and reading enums, nullable ones included, from string or numeric columns.
 */
using System;
using System.Data;
using System.Linq;

namespace Peltara.Framework.Data
{
	public static class Extensions
	{
		public static T To<T>(this IDataReader dr, string column, bool optional = false)
		{
			// An optional column is found by scanning every field name for an exact,
			// case-sensitive match; when it is missing the method returns default(T) and the
			// reader is never asked.
			if (optional && !Enumerable.Range(0, dr.FieldCount).Select(dr.GetName).Contains(column))
				return default(T);

			object returnValue = dr[column];
			if (returnValue == DBNull.Value)
				return default(T);

			//special handling for enums
			Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (enumType.IsEnum)
			{
				if (returnValue is string)
					return (T)Enum.Parse(enumType, returnValue.ToString()); //cast as string
				// Numeric values map by value, e.g. a stored 2 becomes the enum value 2 even when
				// no member is defined for it.
				return (T)Enum.ToObject(enumType, returnValue); //cast as int
			}
			// This is an unboxing cast, so the stored type must match T exactly; an Int32 column
			// read as long throws InvalidCastException.
			return (T)returnValue;
		}

		public static T To<T>(this IDataReader dr, int columnIndex)
		{
			object returnValue = dr[columnIndex];
			if (returnValue == DBNull.Value)
				return default(T);

			//special handling for enums
			Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (enumType.IsEnum)
			{
				if (returnValue is string)
					return (T)Enum.Parse(enumType, returnValue.ToString()); //cast as string
				return (T)Enum.ToObject(enumType, returnValue); //cast as int
			}


			return (T)returnValue;
		}
	}
}
