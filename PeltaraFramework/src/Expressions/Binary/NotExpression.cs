/*
 * Negates another predicate by wrapping its body in a logical Not and reusing its lambda
 * parameter, e.g. x => x.Active becomes x => !x.Active.
 */
using System;
using System.Linq.Expressions;
using Peltara.Framework.Expressions.Binary.Base;

namespace Peltara.Framework.Expressions.Binary
{
	public class NotExpression<T> : Base.Predicate<T>
	{
		public NotExpression(Base.Predicate<T> operand)
		{
			Operand = operand;
		}

		public NotExpression()
		{
		}

		public Base.Predicate<T> Operand { get; set; }

		public override Expression<Func<T, bool>> ToExpression()
		{
			Expression<Func<T, bool>> lambda = Operand.ToExpression();
			return Expression.Lambda<Func<T, bool>>(Expression.Not(lambda.Body), lambda.Parameters);
		}
	}
}
