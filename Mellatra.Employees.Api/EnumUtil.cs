/*
 * Validates that a generic type is a [Flags] enum, and combines, tests and validates flag values
 * by converting them to Int32. Every public method first calls AssertFlagsEnum, which records per
 * type whether the type qualifies. All also keeps the OR of every member per type. Both caches are
 * static dictionaries shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mellatra
{
    public static class EnumUtil
    {
        /// <summary>
        /// Both outcomes are stored, so a type that is not a flags enum is rejected later without
        /// reflection.
        /// </summary>
        private static readonly Dictionary<Type, bool> AssertCache
            = new Dictionary<Type, bool>();

        /// <summary>
        /// Filled lazily by All with the OR of every member of each type.
        /// </summary>
        private static readonly Dictionary<Type, int> AllCache 
            = new Dictionary<Type, int>();

        public static void AssertFlagsEnum<TFlagsEnum>()
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            var enumType = typeof(TFlagsEnum);

            bool isFlagsEnum;
            // On a miss TryGetValue leaves isFlagsEnum false, and only the flags branch sets it
            // true.
            if (!AssertCache.TryGetValue(enumType, out isFlagsEnum))
            {
                var typeInfo = enumType.GetTypeInfo();
                if (!typeInfo.IsEnum || 
                    !typeInfo.GetCustomAttributes<FlagsAttribute>(false).Any())
                {
                    AssertCache.Add(enumType, false);
                }
                else
                {
                    AssertCache.Add(enumType, true);
                    isFlagsEnum = true;
                }
            }

            // This throws on every call for a type that is not a flags enum, whether or not the
            // result came from the cache.
            if (!isFlagsEnum)
                throw new ArgumentException(String.Format("{0} must be a flags enum type", enumType.Name));
            
        }

        public static bool IsValidFlagValue<TFlagsEnum>(int value)
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            // Members are unboxed straight to int, which works only for enums whose underlying
            // type is int.
            AssertFlagsEnum<TFlagsEnum>();

            // get the valid values
            var validValues =
                Enum.GetValues(typeof(TFlagsEnum))
                    .Cast<int>()
                    .ToList();

            // special cases cases for the empty (none) case
            if (value == 0 && validValues.Contains(0))
                return true;
            
            // get the max valid flags value possible
            // verify the user value is a valid flag
            int maxValidFlags = validValues.Aggregate((z, y) => z | y);
            // With members 1, 2 and 4 the maximum is 7, so 5 is valid and 8 is not. Zero passes
            // only through the member check above. An enum with no members makes Aggregate throw.
            return value <= maxValidFlags && value != 0 && (maxValidFlags & value) == value;
        }

        public static bool IsValidFlagValue<TFlagsEnum>(string valueString, char delim = ',')
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            AssertFlagsEnum<TFlagsEnum>();

            string[] values = valueString.SplitTrim(delim);

            return values.Any() &&
                   values.All(x =>
                   {
                       TFlagsEnum result;
                       // Enum.TryParse also accepts numeric text for undefined values, so the bit
                       // check is what rejects a piece such as "8" when the members are 1, 2 and
                       // 4. An empty list of pieces returns false.
                       return Enum.TryParse(x, true, out result) &&
                              IsValidFlagValue<TFlagsEnum>(Convert.ToInt32(result));
                   });
        }

        public static TFlagsEnum AddFlags<TFlagsEnum>(this TFlagsEnum flagsEnum, TFlagsEnum flagsToAdd)
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            AssertFlagsEnum<TFlagsEnum>();
            
            // AsEnum yields a boxed Enum, which Convert.ToInt32 can read through IConvertible.
            int result = Convert.ToInt32(flagsEnum.AsEnum()) |
                          Convert.ToInt32(flagsToAdd.AsEnum());

            // For example, 1 combined with 4 gives 5, which Enum.ToObject turns back into the enum
            // type.
            return (TFlagsEnum) Enum.ToObject(typeof (TFlagsEnum), result);
        }

        public static TFlagsEnum RemoveFlags<TFlagsEnum>(this TFlagsEnum flagsEnum, TFlagsEnum flagsToRemove)
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            AssertFlagsEnum<TFlagsEnum>();

            // For example, 7 with 2 removed gives 5. Removing bits that are not set leaves the
            // value unchanged.
            int result = Convert.ToInt32(flagsEnum.AsEnum()) &
                          ~Convert.ToInt32(flagsToRemove.AsEnum());

            return (TFlagsEnum)Enum.ToObject(typeof(TFlagsEnum), result);
        }

        public static TFlagsEnum All<TFlagsEnum>()
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            AssertFlagsEnum<TFlagsEnum>();

            var type = typeof(TFlagsEnum);

            int value;
            if (!AllCache.TryGetValue(type, out value))
            {
                var members = Enum.GetValues(type)
                    .Cast<int>()
                    .ToList();

                // An enum with no members makes Aggregate throw before anything is cached.
                value = members.Aggregate((z, y) => z | y);
                AllCache.Add(type, value);
            }

            var result = (TFlagsEnum)Enum.ToObject(type, value);
            return result;
        }

        public static bool HasFlags<TFlagsEnum>(this TFlagsEnum flagsEnum, TFlagsEnum flagsToCheck)
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            AssertFlagsEnum<TFlagsEnum>();

            var num = Convert.ToInt32(flagsEnum.AsEnum());
            var num2 = Convert.ToInt32(flagsToCheck.AsEnum());
            // Every bit of flagsToCheck must be present: 5 has 4 but not 6, and checking 0 is
            // always true.
            var result = (num & num2) == num2;

            return result;
        }

        private static Enum AsEnum<TFlagsEnum>(this TFlagsEnum flagsEnum)
            where TFlagsEnum : struct, IComparable, IFormattable
        {
            // Round-trips through the name, which may be a comma list or a number, to get a boxed
            // Enum of the right type.
            return Enum.Parse(typeof(TFlagsEnum), flagsEnum.ToString()) as Enum;
        }
    }
}
