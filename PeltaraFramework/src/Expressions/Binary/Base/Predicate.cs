using System;
using System.Linq.Expressions;

namespace Peltara.Framework.Expressions.Binary.Base
{
	/// <summary>
	/// A predicate represent a condition on an object.
	/// It define a 'where' condition on T entity filters.
	/// </summary>
	public abstract class Predicate<T>
	{
		/// <summary>
		/// Implementations return a fresh single-parameter lambda that connectives may merge with
		/// others.
		/// </summary>
		public abstract Expression<Func<T, bool>> ToExpression();
	}
}
