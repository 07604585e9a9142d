/*
 * Keys of two or three items built on Tuple, whose typed Equals compares the items pair by pair;
 * the object Equals override and the hash code come from Tuple itself.
 */
using System;

namespace Peltara.Framework.CustomTypes
{
    public class CompositeKey<T1, T2> : Tuple<T1, T2>, IEquatable<CompositeKey<T1, T2>> where T1 : IEquatable<T1> where T2 : IEquatable<T2>
    {
        public CompositeKey(T1 item1, T2 item2) : base(item1, item2) { }

        public bool Equals(CompositeKey<T1, T2> other)
        {
            if (other == null)
                return false;

            // The static object.Equals treats two null items as equal and one null item as
            // unequal, so keys holding null items can still match.
            return Equals(Item1, other.Item1) && Equals(Item2, other.Item2);
        }
    }

    public class CompositeKey<T1, T2, T3> : Tuple<T1, T2, T3>, IEquatable<CompositeKey<T1, T2, T3>> where T1 : IEquatable<T1> where T2 : IEquatable<T2> where T3 : IEquatable<T3>
    {
        public CompositeKey(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3) { }

        public bool Equals(CompositeKey<T1, T2, T3> other)
        {
            if (other == null)
                return false;

            return Equals(Item1, other.Item1) && Equals(Item2, other.Item2) && Equals(Item3, other.Item3);
        }
    }
}
