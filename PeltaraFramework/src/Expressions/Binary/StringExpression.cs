/*
 * A string predicate that builds a Contains, StartsWith or EndsWith lambda from Operation, Value
 * and IgnoreCase, choosing the branch at build time.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using Peltara.Framework.Expressions.Binary.Base;

namespace Peltara.Framework.Expressions.Binary
{
	public class StringExpression : Base.Predicate<string>, IValueExpression<string>
	{
		public StringOperation Operation { get; set; }

		public bool IgnoreCase { get; set; }

		public string Value { get; set; }

		public override Expression<Func<string, bool>> ToExpression()
		{
			switch (Operation)
			{
				case StringOperation.Contains:
					// The case-insensitive Contains uses an ordinal IndexOf, and the
					// case-sensitive path is ordinal as well.
					if (IgnoreCase)
                        return o => o.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
                    return o => o.Contains(Value);
				case StringOperation.StartsWith:
					// These lambdas read Value and IgnoreCase from this instance when they are
					// evaluated, so changing the properties later changes what an expression
					// already built does.
					return o => o.StartsWith(Value, IgnoreCase, CultureInfo.InvariantCulture);
				case StringOperation.EndsWith:
					return o => o.EndsWith(Value, IgnoreCase, CultureInfo.InvariantCulture);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public enum StringOperation
		{
			Contains,
			StartsWith,
			EndsWith
		}
	}
}
