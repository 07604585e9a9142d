using System;
using System.Linq.Expressions;

namespace Peltara.Framework.Expressions.Binary.Base
{
	/// <summary>
	/// Apply a logic connective between two predicates.
	/// </summary>
	public abstract class BinaryConnective<T> : Predicate<T>
	{
		/// <summary>
		/// Values must be spefied using properties.
		/// </summary>
		protected BinaryConnective()
		{
		}

		/// <summary>
		/// BinaryConnective between right and left, linked using provided operation.
		/// </summary>
		protected BinaryConnective(Predicate<T> left, Predicate<T> right, Operation operation)
		{
			Left = left;
			Right = right;
			Operation = operation;
		}

		public Predicate<T> Left { get; set; }
		public Predicate<T> Right { get; set; }
		protected Operation Operation { get; set; }
		

		/// <summary>
		/// Returns the expression definded as the composition of the left and right predicates,
		/// using the operator defined for that BinaryConnective.
		/// </summary>
		/// <returns></returns>
		public override Expression<Func<T, bool>> ToExpression()
		{
			//If we have no right side, return the left expression
			if (Right == null || Operation == Operation.LeftOnly)
			{
				return Left.ToExpression();
			}

			Expression<Func<T, bool>> left = Left.ToExpression();
			Expression<Func<T, bool>> right = Right.ToExpression();

			//replace parameters in the right expresion.
			Expression rightBody = new ExpressionParameterReplacer(right.Parameters, left.Parameters)
				.Visit(right.Body);

			//create composite lambda.
			switch (Operation)
			{
				case Operation.AndAlso:
					return Expression.Lambda<Func<T, bool>>(
						//And
						Expression.AndAlso(left.Body, rightBody),
						left.Parameters
					);
				case Operation.OrElse:
					return Expression.Lambda<Func<T, bool>>(
						//Or
						Expression.OrElse(left.Body, rightBody),
						left.Parameters
					);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
