/*
 * Inclusive range over a comparable value type, with value equality. When From is after To,
 * IsInRange treats the range as wrapping and reads a CyclicRangeAttribute from the runtime class
 * to find the type's bounds. It then splits the check into From to the maximum and the minimum to
 * To. Without that attribute a reversed range contains nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mellatra
{
    public class Range<T> where T : struct, IComparable, IFormattable
    {
        protected readonly Comparer<T> Comparer = Comparer<T>.Default;

        protected Range()
        {
        }

        public Range(T from, T to)
        {
            From = from;
            To = to;
        }

        public Range<T> RangeFrom(T from)
        {
            return new Range<T>(from, To);
        }

        public Range<T> RangeTo(T to)
        {
            return new Range<T>(From, to);
        }

        public T From { get; set; }

        public T To { get; set; }


        public virtual bool IsInRange(T value)
        {
            // not cyclic case
            if (Comparer.Compare(From, To) <= 0)
            {
                // Both ends are inclusive, so a range where From equals To holds exactly that one
                // value.
                return Comparer.Compare(value, From) >= 0 &&
                       Comparer.Compare(value, To) <= 0;
            }

            // cyclic case
            var attr = GetType().GetTypeInfo().GetCustomAttribute<CyclicRangeAttribute>();
            // A plain Range<T> carries no attribute, so a reversed range on it matches no value.
            if (attr == null)
                return false;

            // check if type corelates
            if (attr.Type != typeof(T))
            {
                // An attribute whose type differs from T is a hard error rather than a false
                // result.
                throw new Exception(string.Format("Cyclic attribute type '{0}' does not match range type '{1}'",
                    attr.Type.Name, typeof(T).Name));
            }

            // For Friday to Monday this checks Friday to Saturday, then Sunday to Monday, so
            // Wednesday is out. Both halves are plain, non-reversed ranges, so no further
            // attribute lookup happens.
            return new Range<T>(From, (T)attr.MaxVal).IsInRange(value) ||
                   new Range<T>((T)attr.MinVal, To).IsInRange(value);
        }

        public override string ToString()
        {
            return string.Format("[From: {0}, To: {1}]", From, To);
        }

        public override int GetHashCode()
        {
            // http://stackoverflow.com/questions/816933/is-there-a-built-in-way-to-hash-object/817028#817028
            unchecked
            {
                var result = (int) 2166136261;
                // Mixing in typeof(T) together with both bounds keeps the hash consistent with
                // Equals.
                result *= 16777619 ^ typeof (T).GetHashCode();
                result *= 16777619 ^ From.GetHashCode();
                result *= 16777619 ^ To.GetHashCode();
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            // The as cast accepts subclasses, so a DayOfWeekRange equals a Range<DayOfWeek> with
            // the same bounds.
            var range = obj as Range<T>;
            return range != null && From.Equals(range.From) && To.Equals(range.To);
        }
    }
}
