/*
 * Declares the wrap-around minimum and maximum of a value type on a class, which
 * Range<T>.IsInRange reads when From is after To.
 */
using System;

namespace Mellatra
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CyclicRangeAttribute : Attribute
    {
        public Type Type { get; private set; }
        public object MinVal { get; private set; }
        public object MaxVal { get; private set; }

        public CyclicRangeAttribute(Type type, object minVal, object maxVal)
        {
            // The runtime types must equal the given type exactly, so an int bound for an enum
            // type is rejected.
            if (minVal.GetType() != type || maxVal.GetType() != type)
                throw new ArgumentException("Type mismatch");

            Type = type;
            MinVal = minVal;
            MaxVal = maxVal;
        }
    }
}
