using System;
using System.ComponentModel;
using System.Globalization;

namespace Peltara.Framework.CustomTypes.Converters
{
	/// <summary>
	/// Converts a string to a <see cref="GfDateTime"/>; the base class writes it back with ToString.
	/// </summary>
	public class GfDateTimeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return value is string s ? GfDateTime.Parse(s) : base.ConvertFrom(context, culture, value);
		}
	}
}
