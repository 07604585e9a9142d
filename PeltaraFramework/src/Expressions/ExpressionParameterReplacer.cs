using System.Collections.Generic;
using System.Linq.Expressions;

namespace Peltara.Framework.Expressions
{
	/// <summary>
	/// Replaces each parameter of one list with the parameter at the same position of another.
	/// </summary>
	public class ExpressionParameterReplacer : ExpressionVisitor
	{
		private readonly Dictionary<ParameterExpression, ParameterExpression> replacements = new Dictionary<ParameterExpression, ParameterExpression>();

		public ExpressionParameterReplacer(IList<ParameterExpression> fromParameters, IList<ParameterExpression> toParameters)
		{
			for (int i = 0; i < fromParameters.Count; i++)
			{
				replacements[fromParameters[i]] = toParameters[i];
			}
		}

		protected override Expression VisitParameter(ParameterExpression node)
		{
			return replacements.TryGetValue(node, out var replacement) ? replacement : node;
		}
	}
}
