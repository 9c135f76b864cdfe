using System;

namespace NUtilities
{
    /// <summary>
    /// Represents a Tuple: an Ordered set of two Items of two types.
    /// Item1 is a reference to the first item, and Item2 is a
    /// reference to the second item. The given Item1 and Item2 indices are
    /// <b>final and can not be changed</b> once assigned via the constructor
    /// </summary>
    /// <typeparam name="T1">The type of Item1</typeparam>
    /// <typeparam name="T2">The type of Item2</typeparam>
    public sealed class Tuple<T1, T2>
    {
        private readonly T1 item1;
        private readonly T2 item2;

        /// <summary>
        /// Constructs a new instance of the <b>Tuple</b> class with the given Items 
        /// assigned to this Tuple in order of appearance.
        /// </summary>
        public Tuple(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        /// <summary>
        /// Gets Item1, the first item in the Tuple
        /// </summary>
        public T1 Item1
        {
            get { return item1; }
        }

        /// <summary>
        /// Gets Item2, the second item in the Tuple
        /// </summary>
        public T2 Item2
        {
            get { return item2; }
        }

        /// <summary>
        /// Creates and returns a string representation of this Tuple.
        /// </summary>
        /// <returns>A string representation of this Tuple</returns>
        public override string ToString()
        {
            return string.Format("Tuple({0}, {1})", Item1, Item2);
        }

        /// <summary>
        /// Generates and returns a hash code as an integer
        /// </summary>
        /// <returns>an integer that serves to represent this object uniquely</returns>
        public override int GetHashCode()
        {
            // Multiply-add with 17 and 23, so swapped items usually hash differently. A null item
            // hashes as 0.
            int hash = 17;
            hash = (hash * 23) + (item1 == null ? 0 : item1.GetHashCode());
            return (hash * 23) + (item2 == null ? 0 : item2.GetHashCode());
        }

        /// <summary>
        /// Determines if this Tuple and the Tuple passed by reference are equal
        /// in that they are the same type and contain the same items.
        /// </summary>
        /// <param name="o">The Tuple to check to see if equal to this Tuple</param>
        /// <returns>True if the given Tuple is the same type and contains the same items as this Tuple; false otherwise</returns>
        public override bool Equals(object o)
        {
            // A Tuple with other type arguments, or any other type, is never equal to this one.
            if(o == null || o.GetType() != typeof(Tuple<T1, T2>))
            {
                return false;
            }
            Tuple<T1, T2> t = (Tuple<T1, T2>)o;
            // This uses the == operator, which compares the items by value, not the references.
            return this == t;
        }

        /// <summary>
        /// Takes the Items of this Tuple and passes them to the given
        /// unpackerDelegate
        /// </summary>
        /// <param name="unpackerDelegate">The delegate to which this Tuple's items will be sent</param>
        public void Unpack(Action<T1, T2> unpackerDelegate)
        {
            unpackerDelegate(Item1, Item2);
        }

        /// <summary>
        /// Evaluates the equivalence of items of both Tuples
        /// </summary>
        /// <param name="a">the first tuple to evaluate</param>
        /// <param name="b">the second tuple to evaluate</param>
        /// <returns>True if the contents of the Tuples are equal to one another; false otherwise</returns>
        public static bool operator == (Tuple<T1, T2> a, Tuple<T1, T2> b)
        {
            // Items are compared with Equals. Two null operands are equal; one null operand is not
            // equal to a Tuple. Null items are equal only to null items.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return object.Equals(a.item1, b.item1) && object.Equals(a.item2, b.item2);
        }

        /// <summary>
        /// Evaluates the non-equivalence of items of both Tuples
        /// </summary>
        /// <param name="a">the first tuple to evaluate</param>
        /// <param name="b">the second tuple to evaluate</param>
        /// <returns>True if the contents of the Tuples are different to one another; false otherwise</returns>
        public static bool operator != (Tuple<T1, T2> a, Tuple<T1, T2> b)
        {
            return !(a == b);
        }
    }
}
