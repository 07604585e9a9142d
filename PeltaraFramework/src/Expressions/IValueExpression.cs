using System;

namespace Peltara.Framework.Expressions
{
    /// <summary>
    /// Interface for value expressions, to be able to share code between boolean and other value expressions.
    /// </summary>
    /// <typeparam name="T">Type of the value the expression evaluates to.</typeparam>
    public interface IValueExpression<T>
    {
        /// <summary>
        /// The value the expression evaluates to.
        /// </summary>
        T Value { get; set; }
    }
}
