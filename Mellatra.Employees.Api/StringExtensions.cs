/*
 * Splits on one delimiter and trims each piece, keeping empty pieces: "a, ,b" gives a, "", b.
 */
using System;
using System.Linq;

namespace Mellatra
{
    public static class StringExtensions
    {
        public static string[] SplitTrim(this string value, char delim)
        {
            return value.Split(delim).Select(x => x.Trim()).ToArray();
        }
    }
}
