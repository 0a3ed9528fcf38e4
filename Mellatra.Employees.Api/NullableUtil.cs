using System;
using JetBrains.Annotations;

namespace Mellatra
{
    /// <summary>
    /// Null-aware comparisons for Nullable&lt;T&gt;; the ContractAnnotation attributes tell
    /// JetBrains analyzers the result for a null input.
    /// </summary>
    public static class NullableUtil
    {
        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => true")]
        public static bool IsNullOrValue<T>(this T? nullable, T valueToCheck)
            where T : struct
        {
            // A null is replaced by valueToCheck and so always compares equal: true when null or
            // equal to valueToCheck.
            return (nullable ?? valueToCheck).Equals(valueToCheck);
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => true")]
        public static bool IsNullOrNotValue<T>(this T? nullable, T valueToCheck) where T : struct
        {
            // Null counts as a match, so this is true for null and for every value other than
            // valueToCheck.
            if (nullable == null)
                return true;

            return !nullable.Value.Equals(valueToCheck);
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is not null and <c>nullable</c> is equal to <c>valueToCheck</c>.
        /// Returns <c>false</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => false")]
        public static bool HasValueEq<T>(this T? nullable, T valueToCheck) where T : struct
        {
            // Uses the struct's own Equals rather than the == operator.
            return nullable != null && nullable.Value.Equals(valueToCheck);
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is not null and <c>nullable</c> is greater than <c>valueToCheck</c>.
        /// Returns <c>false</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => false")]
        public static bool HasValueGt<T>(this T? nullable, T valueToCheck) where T : struct, IComparable
        {
            // The non-generic CompareTo takes object, so valueToCheck is boxed on each call.
            return nullable != null && nullable.Value.CompareTo(valueToCheck) > 0;
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is not null and <c>nullable</c> is less than <c>valueToCheck</c>.
        /// Returns <c>false</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => false")]
        public static bool HasValueLt<T>(this T? nullable, T valueToCheck) where T : struct, IComparable
        {
            return nullable != null && nullable.Value.CompareTo(valueToCheck) < 0;
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is not null and <c>nullable</c> is greater than or equal to <c>valueToCheck</c>.
        /// Returns <c>false</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => false")]
        public static bool HasValueGe<T>(this T? nullable, T valueToCheck) where T : struct, IComparable
        {
            return nullable != null && nullable.Value.CompareTo(valueToCheck) >= 0;
        }

        /// <summary>
        /// Returns <c>true</c> if <c>nullable</c> is not null and <c>nullable</c> is less than or equal to <c>valueToCheck</c>.
        /// Returns <c>false</c> if <c>nullable</c> is <c>null</c>.
        /// </summary>
        [ContractAnnotation("nullable:null => false")]
        public static bool HasValueLe<T>(this T? nullable, T valueToCheck) where T : struct, IComparable
        {
            return nullable != null && nullable.Value.CompareTo(valueToCheck) <= 0;
        }
    }
}
