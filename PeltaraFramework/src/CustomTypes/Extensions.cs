/*
 * Extension helpers that wrap a DateTime or nullable DateTime into a GfDateTime of the given kind;
 * a null input gives null.
 */
using System;

namespace Peltara.Framework.CustomTypes
{
	public static class Extensions
	{
		public static GfDateTime ToGfDateTime(this DateTime dt, GfDateTimeKind kind)
		{
			return new GfDateTime(dt, kind);
		}
		public static GfDateTime? ToGfDateTime(this DateTime? dt, GfDateTimeKind kind)
		{
			if (dt == null)
				return null;
			return new GfDateTime(dt.Value, kind);
		}
	}
}
