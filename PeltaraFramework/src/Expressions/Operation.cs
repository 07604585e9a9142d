namespace Peltara.Framework.Expressions
{
    /// <summary>
    /// Different binary operators, and operator for unary and literal nodes.
    /// </summary>
    public enum Operation : int
    {
        /// <summary>
        /// Zero, so an unset operation treats the node as unary or literal.
        /// </summary>
        LeftOnly = 0,
        AndAlso = 1,
        OrElse = 2
    }
}
