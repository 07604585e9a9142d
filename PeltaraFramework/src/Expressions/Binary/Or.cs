/*
 * An OR connective whose Left and Right are set through properties; when Right is null, only Left
 * is used.
 */
using Peltara.Framework.Expressions.Binary.Base;

namespace Peltara.Framework.Expressions.Binary
{
	public class Or<T> : BinaryConnective<T>
	{
		public Or() : base()
		{
			Operation = Operation.OrElse;
		}
	}
}
