namespace Peltara.Framework.CustomTypes
{
    /// <summary>
    /// Values are not the -1/0/1 of CompareTo; LessThan is 1, so callers must compare to members
    /// instead of testing the sign.
    /// </summary>
    public enum ComparisonResult : int
    {
        /// <summary>
        /// Both values are equal.
        /// </summary>
        Equal = 0,

        /// <summary>
        /// The left value is less than the right value.
        /// </summary>
        LessThan = 1,

        /// <summary>
        /// The left value is greater than the right value.
        /// </summary>
        GreaterThan = 2,
        Ambiguous = 3
    }
}
