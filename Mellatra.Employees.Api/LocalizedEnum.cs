/*
 * Data shape describing an enum for display: its full name, whether it is a flags enum, and each
 * member's name, integer value and description.
 */
using System.Collections.Generic;

namespace Mellatra
{
    public class LocalizedEnum
    {
        public string FullName { get; set; }

        public bool IsFlagsEnum { get; set; }

        public List<LocalizedEnumValue> Values { get; set; }
    }

    public class LocalizedEnumValue
    {
        public string Name { get; set; }
        public int Value { get; set; }
        public string Description { get; set; }
    }
}
